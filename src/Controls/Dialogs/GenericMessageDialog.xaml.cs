/*
 * Closes a message dialog whose DataContext is a GenericDialogMessage, first recording its Id as
 * ignored when the checkbox is ticked, then running the message's OnClosed callback once the
 * dialog is closed.
 */
using ECUTesterSoftware.Data;
using System.Windows;
using System.Windows.Controls;

namespace ECUTesterSoftware.Controls.Dialogs
{
    public partial class GenericMessageDialog : UserControl
    {
        public GenericMessageDialog()
        {
            InitializeComponent();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            GenericDialogMessage message = DataContext as GenericDialogMessage;
            if (Ignore.IsChecked == true)
            {
                MainWindow.Instance.AddToIgnored(message.Id);
            }
            Dialog.IsOpen = false;
            message.OnClosed?.Invoke();
        }
    }
}
