/*
 * Drives the tester over a 200000-baud serial port. Connect opens the port, sends the
 * configuration through SetupDevice and starts a reader thread that passes every byte to
 * OnByteAcquired. OnByteAcquired assembles 10-byte frames that begin with two zero bytes.
 * OnFrameAcquired decodes three voltages from each frame, tracks their minimum and maximum, and
 * fills the 32-sample channelA and channelB arrays in order, raising OnDataAcquired on the UI
 * thread after sample 31. The comparison methods test those arrays against percentage tolerance
 * bands. All state is static and is shared by the reader thread and the UI without locking.
 */
using ECUTesterSoftware.Data;
using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Windows.Controls;
using System.IO.Ports;

namespace ECUTesterSoftware.Hardware {
    public static class EcuTester {

        public static string portName = "";

        public static SerialPort port;

        private static Thread readerThread;

        /// <summary>
        /// Position in _frame where the next received byte is stored, from 0 to 9.
        /// </summary>
        private static byte _receiveCounter = 0;

        /// <summary>
        /// Index of the next sample expected in a sweep, from 0 to 31.
        /// </summary>
        private static byte _frameCounter = 0;

        private static byte[] _frame = new byte[10];

        public static byte resistance = 0;

        public static short outputVoltageOffset = 47;

        public static short outputVoltageAmplitude = 1;

        public static short softwareAmplitudeCorrection = 0;

        public static byte signalShape = 1;

        public static byte transmissionSpeed = 16;

        public static short frequency = 42;

        /// <summary>
        /// Minimums start at 1024 and maximums at 0, so the first sample of a sweep replaces both.
        /// </summary>
        public static int minVoltage = 1024, maxVoltage = 0, minVoltageA = 1024, maxVoltageA = 0, minVoltageB = 1024, maxVoltageB = 0;

        public static Vector2[] channelA = new Vector2[32];

        public static Vector2[] channelB = new Vector2[32];

        /// <summary>
        /// Both values are percentages. channelATolerance sets the band around 512 used by the
        /// IsChannelA checks. tolerance sets the band used by the Compare methods.
        /// </summary>
        public static int channelATolerance = 5, tolerance = 5;

        public static event EventHandler OnDataAcquired;

        /// <summary>
        /// An offset below 1 leaves the current offset unchanged. An offset of 47 selects amplitude
        /// 1 and 1030 selects amplitude 2; any other offset keeps the current amplitude. The new
        /// values are then shown on the sliders and sent to the device.
        /// </summary>
        public static void UpdateSettings(short f, short v, byte r, int ct, int oct) {

            resistance = r;
            frequency = f;
            if (v >= 1) {
                outputVoltageOffset = v;
                if (v == 47)
                    outputVoltageAmplitude = 1;
                else if (v == 1030)
                    outputVoltageAmplitude = 2;
            }

            tolerance = ct;
            channelATolerance = oct;

            MainWindow.Instance.UpdateSliders();

            SetupDevice();

        }

        /// <summary>
        /// Returns true as soon as any one of the 32 samples has x outside 512 ±
        /// channelATolerance%. With tolerance 5 the band is 486.4 to 537.6.
        /// </summary>
        public static bool IsChannelABeingMeasured() {
            bool voltageMeasurementClamp = false;
            for (int i = 0; i < 32; i++) {
                if (channelA[i].x > (512 + (512 * channelATolerance * 0.01f)) || channelA[i].x < (512 - (512 * channelATolerance * 0.01f))) {
                    voltageMeasurementClamp = true;
                }
            }
            return voltageMeasurementClamp;
        }

        /// <summary>
        /// Counts the samples whose x lies inside the same band. It reports true only when fewer
        /// than 28 of the 32 are inside, so it tolerates up to four stray samples that
        /// IsChannelABeingMeasured would already flag.
        /// </summary>
        public static bool IsChannelAMeasured() {
            var samplesInBand = 0;
            for (int i = 0; i < 32; i++) {
                if (channelA[i].x <= (512 + (512 * channelATolerance * 0.01f)) && channelA[i].x >= (512 - (512 * channelATolerance * 0.01f))) {
                    samplesInBand++;
                }
            }
            return samplesInBand < 28;
        }

        /// <summary>
        /// Marks each of the 32 samples as passing only if both its x and its y lie within ±
        /// tolerance% of the matching reference point. For example, a reference y of 200 at
        /// tolerance 5 accepts 190 to 210. points must hold at least 32 entries.
        /// </summary>
        public static bool[] CompareChannelATo(Vector2[] points) {
            bool[] res = new bool[32];
            for (int i = 0; i < 32; i++) {
                res[i] = true;
                if (points[i].y + (points[i].y * tolerance * 0.01f) < channelA[i].y || points[i].y - (points[i].y * tolerance * 0.01f) > channelA[i].y)
                    res[i] = false;
                if (points[i].x + (points[i].x * tolerance * 0.01f) < channelA[i].x || points[i].x - (points[i].x * tolerance * 0.01f) > channelA[i].x)
                    res[i] = false;
            }
            return res;
        }

        /// <summary>
        /// Same test as CompareChannelATo, but "to" gives the reference values and "that" the
        /// values being checked.
        /// </summary>
        public static bool[] CompareTo(Vector2[] to, Vector2[] that) {
            bool[] res = new bool[32];
            for (int i = 0; i < 32; i++) {
                res[i] = true;
                if (to[i].y + (to[i].y * tolerance * 0.01f) < that[i].y || to[i].y - (to[i].y * tolerance * 0.01f) > that[i].y)
                    res[i] = false;
                if (to[i].x + (to[i].x * tolerance * 0.01f) < that[i].x || to[i].x - (to[i].x * tolerance * 0.01f) > that[i].x)
                    res[i] = false;
            }
            return res;
        }

        /// <summary>
        /// Any port left from an earlier call is closed and dropped before the new one opens. An
        /// exception while opening shows a message and returns false.
        /// </summary>
        public static bool Connect() {

            try {
                if (port != null) {
                    if (port.IsOpen)
                        port.Close();

                    port = null;
                }

                port = new SerialPort(portName, 200000, Parity.None, 8, StopBits.One);

                port.Open();

                if (port.IsOpen) {
                    // The configuration is written before the reader thread starts, and Initialize
                    // captures the port that has just been assigned.
                    SetupDevice();
                    Initialize();
                    return true;
                } else {
                    MainWindow.Instance.ShowGenericMessage(CurrentState.State.Translations[41], "invalid_port0");
                    return false;
                }
            } catch {
                MainWindow.Instance.ShowGenericMessage(CurrentState.State.Translations[47], "invalid_port1");
                return false;
            }

        }

        /// <summary>
        /// Frame sync works as follows. A non-zero byte at position 0 is dropped. A non-zero byte
        /// at position 1 is dropped and restarts the frame. So every completed frame starts with
        /// bytes 0 and 0, and the tenth byte triggers decoding.
        /// </summary>
        public static void OnByteAcquired(byte b) {

            if (_receiveCounter == 0 && b != 0)
                return;

            if (_receiveCounter == 1 && b != 0) {
                _receiveCounter = 0;
                return;
            }

            _frame[_receiveCounter] = b;

            if (_receiveCounter == 9) {

                _receiveCounter = 0;

                OnFrameAcquired();

                return;

            }

            _receiveCounter++;

        }

        public static void OnFrameAcquired() {

            // Frames completed by OnByteAcquired always pass this check.
            if (_frame[0] == 0 && _frame[1] == 0) {

                // Byte 2 of the frame is not read.
                byte
                    callbackCounter = _frame[3],
                    hVM = _frame[4], lVM = _frame[5],
                    hVMA = _frame[6], lVMA = _frame[7],
                    hVMB = _frame[8], lVMB = _frame[9];

                // The counter and each high byte are XORed with fixed masks before use. The low
                // bytes are used as received.
                callbackCounter ^= 0b1001110;
                hVM ^= 0b0100011;
                hVMA ^= 0b0010110;
                hVMB ^= 0b1000011;

                // A counter of 0 starts a new sweep, so min and max are reset before this frame's
                // values are folded in.
                if (callbackCounter == 0) {
                    maxVoltage = maxVoltageA = maxVoltageB = 0;
                    minVoltage = minVoltageA = minVoltageB = 1024;
                }

                // Each voltage is the high byte times 4 plus the low byte. For example, a high
                // byte of 100 and a low byte of 3 give 403.
                var VM = (hVM << 2) + lVM;
                var VMA = (hVMA << 2) + lVMA;
                var VMB = (hVMB << 2) + lVMB;

                if (maxVoltage < VM)
                    maxVoltage = VM;
                if (maxVoltageA < VMA)
                    maxVoltageA = VMA;
                if (maxVoltageB < VMB)
                    maxVoltageB = VMB;

                if (minVoltage > VM)
                    minVoltage = VM;
                if (minVoltageA > VMA)
                    minVoltageA = VMA;
                if (minVoltageB > VMB)
                    minVoltageB = VMB;


                // A frame whose counter does not match the expected index is ignored. After a lost
                // frame, nothing more is stored until the next counter-0 frame resynchronizes.
                if (callbackCounter == 0)
                    _frameCounter = 0;

                if (_frameCounter == callbackCounter) {
                    // x is VM - VMA shifted by 512, so equal voltages land on 512, the center of
                    // the IsChannelA bands. For example, VM 600 and VMA 400 give (712, 400).
                    channelA[_frameCounter] = new Vector2(VM - VMA + 512, VMA);
                    channelB[_frameCounter] = new Vector2(VM - VMB + 512, VMB);

                    if (_frameCounter == 31) {
                        _frameCounter = 0;

                        // Invoke blocks the reader thread until every OnDataAcquired handler has
                        // finished on the UI thread.
                        MainWindow.Instance.Dispatcher.Invoke(() => {
                            OnDataAcquired?.Invoke(null, null);
                        });
                    } else
                        _frameCounter++;

                }

            }
        }

        /// <summary>
        /// The thread reads only the port opened for it. The loop ends once the window is gone or
        /// that port is closed. A read that fails while the port is still open means the device is
        /// lost: it is reported, the port selection opens and reading ends. Other exceptions are
        /// swallowed and reading continues.
        /// </summary>
        public static void Initialize() {

            var p = port;
            readerThread = new Thread(() => {

                while (true) {

                    try {

                        if (MainWindow.Instance == null) {
                            break;
                        }

                        if (!p.IsOpen) {
                            break;
                        }

                        OnByteAcquired((byte)p.ReadByte());

                    } catch (IOException) when (p.IsOpen) {

                        MainWindow.Instance.Dispatcher.Invoke(() => {
                            MainWindow.Instance.ShowGenericMessage(CurrentState.State.Translations[47], "invalid_port1");
                            MainWindow.Instance.OpenPortSelectionDialog();
                        });
                        break;

                    } catch (Exception) {

                    }
                }
            });
            readerThread.Start();
        }

        /// <summary>
        /// Sends "!" and then a 12-byte packet. 16-bit values go low byte first. Byte 9 is a
        /// checksum: the low byte of the sum of the other 11 bytes, computed while byte 9 is still
        /// 0. With the default fields (offset 47, amplitude 1, shape 1, speed 16, frequency 42,
        /// everything else 0) the checksum is 107. Nothing is sent unless the port exists and is
        /// open.
        /// </summary>
        public static void SetupDevice() {

            if (port == null)
                return;

            if (!port.IsOpen)
                return;

            port.Write("!");

            byte[] writable = new byte[12];
            writable[0] = resistance;

            writable[1] = (byte)((outputVoltageOffset & 0xFF));
            writable[2] = (byte)((outputVoltageOffset >> 8));

            writable[3] = (byte)((outputVoltageAmplitude & 0xFF));
            writable[4] = (byte)((outputVoltageAmplitude >> 8));

            writable[5] = (byte)((softwareAmplitudeCorrection & 0xFF));
            writable[6] = (byte)((softwareAmplitudeCorrection >> 8));

            writable[7] = signalShape;
            writable[8] = transmissionSpeed;
            writable[9] = 0;

            writable[10] = (byte)((frequency & 0xFF));
            writable[11] = (byte)((frequency >> 8));

            var checksum = (byte)(writable.Sum(f => f) & 0xFF);
            writable[9] = checksum;

            port.Write(writable, 0, writable.Length);

            // The layout is refreshed after every packet, whether the call came from Connect or
            // from UpdateSettings.
            MainWindow.Instance.UpdateLayoutSettings();

        }

        /// <summary>
        /// Requires that Connect succeeded earlier, since readerThread and port are set there.
        /// </summary>
        public static void Shutdown() {
            readerThread.Abort();
            port.Close();
        }

    }
}
