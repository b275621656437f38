/*
 * Tab-based navigation control that reports each tab selection change as a layout index through
 * OnLayoutChange; SwitchTo selects a tab from code, which raises it too when the index changes.
 */
using ECUTesterSoftware.Data;
using System.Windows.Controls;

namespace ECUTesterSoftware.Controls
{
    public partial class NavigationRail : UserControl
    {
        public event System.Action<object, int> OnLayoutChange;

        public NavigationRail()
        {
            InitializeComponent();
            DataContext = CurrentState.State;
        }

        public void SwitchTo(int index)
        {
            TabControl.SelectedIndex = index;
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            OnLayoutChange?.Invoke(sender, TabControl.SelectedIndex);
        }
    }
}
