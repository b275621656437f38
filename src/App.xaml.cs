using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ECUTesterSoftware.Data;

namespace ECUTesterSoftware
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Ensure that only one item can be selected, deselect the others
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender must be a Border placed directly in a ListBoxItem template. Otherwise the
            // cast throws, or the parent is null.
            var parent = (ListBoxItem)VisualTreeHelper.GetParent(sender as Border);
            parent.IsSelected = true;
        }
    }
}
