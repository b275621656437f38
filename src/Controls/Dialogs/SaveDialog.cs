/*
 * Save prompt whose two buttons both close the dialog, Save first asking the main window to save
 * the file; OnClosed runs from the closing event, so it fires whichever button was used.
 */
using ECUTesterSoftware.Files;
using System.Windows;
using System.Windows.Controls;

namespace ECUTesterSoftware.Controls.Dialogs
{
    public partial class SaveDialog : UserControl
    {
        public System.Action OnClosed { get; set;  }

        public SaveDialog()
        {
            InitializeComponent();
        }

        private void DontSave(object sender, RoutedEventArgs e)
        {
            Dialog.IsOpen = false;
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.SaveFile(null, null);
            Dialog.IsOpen = false;
        }

        private void Dialog_OnDialogClosing(object sender, MaterialDesignThemes.Wpf.DialogClosingEventArgs eventargs)
        {
            OnClosed?.Invoke();
        }
    }
}
