/*
 * Code-behind for the main view. DrawFromDevice passes the tester's live channelA and channelB
 * arrays to ChartsCanvas with no third buffer. OnSettingsChanged re-raises the settings events
 * sent to SettingsHasChanged.
 */
using System;
using System.Windows.Controls;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Display;
using ECUTesterSoftware.Hardware;

namespace ECUTesterSoftware.Layouts {
    /// <summary>
    /// Interaction logic for DefaultLayout.xaml
    /// </summary>
    public partial class DefaultLayout : UserControl {

        public event EventHandler OnSettingsChanged;

        public void Draw(Vector2[] chA, Vector2[] chB, Vector2[] buf) {
            this.ChartsCanvas.Draw(chA, chB, buf);
        }

        public void DrawFromDevice() {
            this.Draw(EcuTester.channelA, EcuTester.channelB, null);
        }

        private void SettingsHasChanged(object sender, EventArgs e) {
            OnSettingsChanged?.Invoke(sender, e);
        }

        public DefaultLayout() {
            InitializeComponent();
            this.DataContext = CurrentState.State;
        }

    }
}
