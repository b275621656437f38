/*
 * Code-behind for the help page. Each button opens an address taken from the current translation
 * table, with spaces removed, through Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ECUTesterSoftware.Data;

namespace ECUTesterSoftware.Layouts {
    /// <summary>
    /// Interaction logic for HelpLayout.xaml
    /// </summary>
    public partial class HelpLayout : UserControl {
        public HelpLayout() {
            InitializeComponent();
            this.DataContext = CurrentState.State;
        }

        private void OpenWebsite(object sender, RoutedEventArgs e) {
            // The address is looked up by a fixed Translations index, so it follows the selected
            // language. Every space is stripped before launch.
            Process.Start(CurrentState.State.Translations[36].Replace(" ", ""));
        }

        private void OpenHelpWebsite(object sender, RoutedEventArgs e) {
            Process.Start(CurrentState.State.Translations[52].Replace(" ", ""));
        }

        private void OpenSoftwareWebsite(object sender, RoutedEventArgs e) {
            Process.Start(CurrentState.State.Translations[53].Replace(" ", ""));
        }

    }
}
