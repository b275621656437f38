/*
 * Plain property bag of user settings. Resistance, OutputVoltageOffset, Frequency, Tolerance and
 * ToleranceOpen have the same types as the parameters of EcuTester.UpdateSettings. IgnoredMessages
 * starts as an empty list rather than null.
 */
using System.Collections.Generic;
using ECUTesterSoftware.Hardware;
using Newtonsoft.Json;

namespace ECUTesterSoftware.Files {
    public class Settings {

        public int LanguageIndex { get; set; }

        public byte Resistance { get; set; }

        public short OutputVoltageOffset { get; set; }

        public short OutputVoltageAmplitude { get; set; }

        public short Frequency { get; set; }

        public int Tolerance { get; set; }

        public int ToleranceOpen { get; set; }

        public string SelectedPort { get; set; }

        public float ScaleStep { get; set; }

        public List<string> IgnoredMessages { get; set; } = new List<string>();

        public bool ReverseMovement { get; set; }

    }
}
