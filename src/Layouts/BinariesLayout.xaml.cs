/*
 * Code-behind for the list of binary files stored in the current Esa2File. Adding a binary reads
 * the chosen file completely into memory, marks the file as unsaved and refreshes the list. The
 * buttons on each row find their BinaryFile through the button's DataContext. One sets it as
 * Esa2File.DeletingBinary and opens the shared delete dialog. The other writes its bytes to a path
 * the user chooses.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ECUTesterSoftware.Controls.Dialogs;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Files;
using ECUTesterSoftware.Files.Internal;
using Microsoft.Win32;

namespace ECUTesterSoftware.Layouts {
    /// <summary>
    /// Interaction logic for BinariesLayout.xaml
    /// </summary>
    public partial class BinariesLayout : UserControl {

        public BinariesLayout() {
            InitializeComponent();
            this.DataContext = CurrentState.State;
        }

        public DeleteBinaryFileDialog DeleteBinaryFileDialog => MainWindow.Instance.DeleteBinaryFileDialog;

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e) {

            var btn = sender as Button;
            var dataCtx = btn?.DataContext as BinaryFile;
            if (dataCtx == null)
                return;
            // The target is stored in Esa2File.DeletingBinary before the shared dialog opens;
            // nothing is passed to the dialog directly.
            Esa2File.DeletingBinary = dataCtx;
            this.DeleteBinaryFileDialog.Dialog.IsOpen = true;

        }

        private void AddBinary(object sender, RoutedEventArgs e) {

            OpenFileDialog fileDialog = new OpenFileDialog {
                Filter = "All files (*.*) | *.*"
            };
            if (fileDialog.ShowDialog() == true) {
                // Only the file name is kept as Name, and the whole content is copied into Data.
                // Esa2File.CurrentFile has to be loaded at this point.
                Esa2File.CurrentFile.Binaries.Add(new BinaryFile() { Name = Path.GetFileName(fileDialog.FileName), Data = File.ReadAllBytes(fileDialog.FileName) });
                Esa2File.CurrentFile.isSaved = false;
                MainWindow.Instance.UpdateBinaries();
            }

        }

        private void ExtractBinary(object sender, RoutedEventArgs e) {

            var btn = sender as Button;
            var dataCtx = btn?.DataContext as BinaryFile;
            if (dataCtx == null)
                return;
            // The extension without its dot builds the save filter. A name with no extension
            // yields the filter "*.".
            string ext = System.IO.Path.GetExtension(dataCtx.Name)?.TrimStart('.');
            SaveFileDialog f = new SaveFileDialog {
                Filter = "Binary file | *." + ext
            };
            if (f.ShowDialog() == true) {
                File.WriteAllBytes(f.FileName, dataCtx.Data);
            }

        }

    }
}
