/*
 * Lets the user choose a serial port for the tester: the port list is reread from the system
 * whenever the dialog opens or PortBox raises the event handled by PortBox_OnDrop, a selection
 * writes the chosen name to EcuTester.portName, and the confirm button closes the dialog only when
 * EcuTester.Connect reports success.
 */
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Files;
using ECUTesterSoftware.Hardware;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;

namespace ECUTesterSoftware.Controls.Dialogs
{
    public partial class EcuTesterSelectionDialog : UserControl
    {
        /// <summary>
        /// Snapshot that PortBox was filled from, in the same order, so a selected index maps back
        /// to its port name.
        /// </summary>
        private string[] ports;
        public EcuTesterSelectionDialog()
        {
            InitializeComponent();
            DataContext = CurrentState.State;
        }

        private void Dialog_OnDialogOpened(object sender, DialogOpenedEventArgs args)
        {
            UpdatePortNames();
        }

        private void UpdatePortNames()
        {
            ports = SerialPort.GetPortNames();
            PortBox.Items.Clear();
            foreach (var port in ports)
            {
                PortBox.Items.Add(port);
            }
        }

        private void PortBox_OnSelected(object sender, RoutedEventArgs e)
        {
            // Guards against no selection (-1) and an index past the cached array.
            if (PortBox.SelectedIndex < 0 || PortBox.SelectedIndex >= ports.Length) return;
            EcuTester.portName = ports[PortBox.SelectedIndex];
        }

        private void TryToCloseDialog(object sender, RoutedEventArgs e)
        {
            if (EcuTester.Connect())
            {
                Dialog.IsOpen = false;
            }
        }

        private void PortBox_OnDrop(object sender, System.EventArgs eventArgs)
        {
            UpdatePortNames();
        }
    }
}
