using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using ECUTesterSoftware.Data;

namespace ECUTesterSoftware.I18N {
    public static class Language {

        public static List<string> CurrentLanguage { get; set; }

        /// <summary>
        /// Each line of lang.csv is one string, with one ';'-separated column per language. A
        /// missing column falls back to column 0. The line number is the Translations index, and
        /// the file is read from the program's own folder.
        /// </summary>
        public static bool ReadLanguage(int index) {

            var translations = new List<string>();

            string path = AppDomain.CurrentDomain.BaseDirectory + "content/lang.csv";
            if (!File.Exists(path)) {
                MessageBox.Show("Language file does not exist!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            var text = File.ReadAllLines(path);

            foreach (var line in text) {
                var columns = line.Split(';');
                if (index < columns.Length)
                    translations.Add(columns[index]);
                else
                    translations.Add(columns[0]);
            }

            CurrentLanguage = translations;
            // State can be null during startup. Otherwise, bound texts must be notified so they
            // refresh.
            if (CurrentState.State != null) {
                CurrentState.State.NotifyPropertyChanged("Translations");
                CurrentState.State.NotifyPropertyChanged("CurrentMode");
                CurrentState.State.NotifyPropertyChanged("ToleranceText");
            }
            CurrentState.LanguageIndex = index;

            return true;
        }

    }
}
