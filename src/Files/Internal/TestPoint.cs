/*
 * Serialized settings for one test point: a 32-entry vector buffer, an unscaled position,
 * frequency, voltage and resistance values, an index, and two tolerances defaulting to 5.
 */
using ECUTesterSoftware.Data;

namespace ECUTesterSoftware.Files.Internal
{
    public class TestPoint
    {

        #region Properties
        public Vector2[] Buffer { get; set; } = new Vector2[32];
        public Vector2 UnscaledPosition { get; set; }
        public short frequency;
        public short voltage;
        public byte resistance;
        public int index;
        #endregion

        public int toleranceForOpenChannel = 5;
        public int comparisonTolerance = 5;
    }
}
