/*
 * Code-behind for editing the current file's title and notes. Render fills both text boxes. Each
 * TextChanged handler copies its box's text back into Esa2File.CurrentFile, and does nothing while
 * no file is loaded.
 */
using System.Windows.Controls;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Files;

namespace ECUTesterSoftware.Layouts {
    /// <summary>
    /// Interaction logic for FileSettingsLayout.xaml
    /// </summary>
    public partial class FileSettingsLayout : UserControl {
        public FileSettingsLayout() {
            InitializeComponent();
            this.DataContext = CurrentState.State;
        }

        /// <summary>
        /// Setting Text raises the TextChanged handlers below, so Render also writes name and notes
        /// back into the current file.
        /// </summary>
        public void Render(string name, string notes) {
            this.FileTitle.Text = name;
            this.Notes.Text = notes;
        }

        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e) {
            if (Esa2File.CurrentFile != null)
                Esa2File.CurrentFile.Name = this.FileTitle.Text;
        }

        private void Notes_OnTextChanged(object sender, TextChangedEventArgs e) {
            if (Esa2File.CurrentFile != null)
                Esa2File.CurrentFile.Notes = this.Notes.Text;
        }

    }
}
