/*
 * Bindable view-model that controls use as their DataContext: most values are computed on read
 * from the open Esa2File, the tester's tolerance and the current language's string list, so
 * setters here and in Esa2File raise PropertyChanged by hand for each dependent property name.
 */
using ECUTesterSoftware.I18N;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using ECUTesterSoftware.Files;
using ECUTesterSoftware.Hardware;

namespace ECUTesterSoftware.Data
{
    public class CurrentState : INotifyPropertyChanged
    {
        private bool _isFileOpen;
        private string _recordNumber;

        #region Properties

        /// <summary>
        /// String list of the active language; the properties below pick entries from it by fixed
        /// index.
        /// </summary>
        public List<string> Translations => Language.CurrentLanguage;

        public bool IsFileOpen => CurrentFile != null;
        public Visibility IsFileNotOpenVisibility => (IsFileOpen) ? Visibility.Collapsed : Visibility.Visible;
        public Visibility IsFileOpenVisibility => (!IsFileOpen) ? Visibility.Collapsed : Visibility.Visible;

        public static int LanguageIndex { get; set; } = 1;

        #endregion

        private int _layout = 0;
        /// <summary>
        /// Setting the layout re-announces every property that depends on it.
        /// </summary>
        public int SelectedLayout
        {
            get => _layout;
            set
            {
                _layout = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("CurrentMode");
                NotifyPropertyChanged("CurrentFileName");
                NotifyPropertyChanged("IsInFileEditMode");
            }
        }

        public Visibility IsInFileEditMode => (SelectedLayout == 1 ? Visibility.Visible : Visibility.Collapsed);

        public string CurrentFileName
        {
            get
            {
                string fileName = CurrentFile?.Name;
                if (string.IsNullOrEmpty(fileName))
                    fileName = "?";
                return fileName;
            }
        }

        public string CurrentMode
        {
            get
            {
                string fileName = CurrentFile?.Name;
                if (string.IsNullOrEmpty(fileName))
                    fileName = "?";

                // The layout is read from MainWindow, not from this class. Example: layout 1 with
                // a file named "a" gives entry 19 followed by "(a)"; layout 0 gives entry 18
                // alone.
                return MainWindow.Instance.SelectedLayout == 0 ? Translations[18] : Translations[19] + "(" + fileName + ")";
            }
        }

        public Esa2File CurrentFile
        {
            get
            {
                return Esa2File.CurrentFile;
            }
            set
            {
                Esa2File.CurrentFile = value;
            }
        }

        /// <summary>
        /// Resolves through MainWindow.Instance, so it depends on the main window existing and
        /// holding its State.
        /// </summary>
        public static CurrentState State => MainWindow.Instance.State;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Example: if entry 32 is "X " and the tolerance is 5, the result is "X (5%)".
        /// </summary>
        public string ToleranceText => Translations[32].TrimEnd(' ') + " (" + EcuTester.tolerance + "%)";

        public string RecordNumber
        {
            // The getter returns the translated label plus the stored value, not the raw value
            // that was set.
            get => $"{Translations[61]}: " + _recordNumber;
            set 
            {
                _recordNumber = value;
                NotifyPropertyChanged();
            }
        }
    }
}
