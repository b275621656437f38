/*
 * Hosts the settings selectors, binds to the shared CurrentState.State, and re-raises their change
 * notifications through its own OnChange event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ECUTesterSoftware.Controls.Settings.Selectors;
using ECUTesterSoftware.Data;

namespace ECUTesterSoftware
{
    /// <summary>
    /// Interaction logic for SettingsPanel.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {
        public event EventHandler OnChange;

        public SettingsPanel()
        {
            InitializeComponent();
            DataContext = CurrentState.State;
        }

        private void ChangeOccured(object sender, EventArgs e)
        {
            // The child's sender and args pass through unchanged.
            OnChange?.Invoke(sender, e);
        }
    }
}
