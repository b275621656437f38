/*
 * Confirmation dialog that removes the binary held in Esa2File.DeletingBinary from the open file's
 * list, marks the file unsaved and refreshes the main window's binary list; Cancel only closes the
 * dialog.
 */
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Files;
using System.Windows;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;

namespace ECUTesterSoftware.Controls.Dialogs
{
    public partial class DeleteBinaryFileDialog : UserControl
    {
        public DeleteBinaryFileDialog()
        {
            InitializeComponent();
            DataContext = CurrentState.State;
        }

        #region Events
        private void Delete(object sender, RoutedEventArgs e)
        {
            Dialog.IsOpen = false;
            // When no binary is pending, nothing is removed, but the list is still refreshed
            // below.
            if (Esa2File.DeletingBinary != null)
            {
                Esa2File.CurrentFile.Binaries.Remove(Esa2File.DeletingBinary);
                Esa2File.CurrentFile.isSaved = false;
            }

            MainWindow.Instance.UpdateBinaries();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            Dialog.IsOpen = false;
        }

        #endregion
    }
}
