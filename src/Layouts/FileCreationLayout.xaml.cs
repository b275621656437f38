/*
 * Code-behind for the view that edits a test file. It charts live channel A against the stored
 * Buffer of the current test point. It also zooms the PCB canvas and re-centers on that test point
 * after each zoom step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Display;
using ECUTesterSoftware.Files;
using ECUTesterSoftware.Hardware;
using ECUTesterSoftware.Controls;

namespace ECUTesterSoftware.Layouts {
    /// <summary>
    /// Interaction logic for FileCreationLayout.xaml
    /// </summary>
    public partial class FileCreationLayout : UserControl {

        public event EventHandler OnSettingsChanged;

        public void Draw(Vector2[] chA, Vector2[] chB, Vector2[] buf) {
            this.ChartsCanvas.Draw(chA, chB, buf);
        }

        public void DrawFromDevice() {

            // When there is no test point, or the test point has no Buffer, 32 zero points are
            // used instead, so ChartsCanvas always receives a full reference buffer.
            Vector2[] buf = null;

            if(Esa2File.CurrentTestPoint != null) {
                if (Esa2File.CurrentTestPoint.Buffer != null) {
                    buf = Esa2File.CurrentTestPoint.Buffer;
                } else {
                    buf = new Vector2[32];
                    for (int i = 0; i < 32; i++)
                        buf[i] = new Vector2(0, 0);
                }
            } else {
                buf = new Vector2[32];
                for (int i = 0; i < 32; i++)
                    buf[i] = new Vector2(0, 0);
            }

            // Unlike DefaultLayout, channel B is passed as null, and the stored buffer takes the
            // third slot.
            this.Draw(EcuTester.channelA, null, buf);
        }

        private void SettingsHasChanged(object sender, EventArgs e) {
            OnSettingsChanged?.Invoke(sender, e);
        }

        public FileCreationLayout() {
            InitializeComponent();
            this.DataContext = CurrentState.State;
        }

        private void ZoomIn(object sender, RoutedEventArgs routedEventArgs) {

            this.PcbCanvas.ZoomIn();

            // Without a current test point, AfterZoom gets the origin and ScopeOn is skipped.
            if (Esa2File.CurrentTestPoint == null) {
                this.PcbCanvas.AfterZoom(new Vector2(0, 0));
                return;
            }
            // After zooming, AfterZoom and then ScopeOn both receive the test point's
            // UnscaledPosition.
            var pt = Esa2File.CurrentTestPoint.UnscaledPosition;

            this.PcbCanvas.AfterZoom(pt);
            this.PcbCanvas.ScopeOn(pt);
        }

        /// <summary>
        /// Mirrors ZoomIn, but steps the zoom the other way.
        /// </summary>
        private void ZoomOut(object sender, RoutedEventArgs routedEventArgs) {

            this.PcbCanvas.ZoomOut();

            if (Esa2File.CurrentTestPoint == null) {
                this.PcbCanvas.AfterZoom(new Vector2(0, 0));
                return;
            }
            var pt = Esa2File.CurrentTestPoint.UnscaledPosition;

            this.PcbCanvas.AfterZoom(pt);
            this.PcbCanvas.ScopeOn(pt);
        }

        private void Reset(object sender, RoutedEventArgs e) {
            // The handler is called directly, with a null sender and null event arguments.
            this.PcbCanvas.ResetImage(null, null);
        }
    }
}
