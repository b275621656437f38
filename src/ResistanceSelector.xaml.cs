using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Hardware;

namespace ECUTesterSoftware
{
    /// <summary>
    /// Interaction logic for ResistanceSelector.xaml
    /// </summary>
    public partial class ResistanceSelector : UserControl
    {
        /// <summary>
        /// Same contract as the frequency selector: sender is the ListBoxItem and the args are
        /// null.
        /// </summary>
        public event EventHandler OnChange;

        public ResistanceSelector()
        {
            InitializeComponent();
            DataContext = CurrentState.State;
        }

        /// <summary>
        /// Update the resistance
        /// </summary>
        /// <param name="value"></param>
        private void ChangeResistance(byte value)
        {
            EcuTester.resistance = value;
        }

        #region Resistance change detection

        private void Resistance390Ohm(object sender, RoutedEventArgs e)
        {
            ChangeResistance(0);
            OnChange?.Invoke(sender, null);
        }

        private void Resistance2600Ohm(object sender, RoutedEventArgs e)
        {
            ChangeResistance(3);
            OnChange?.Invoke(sender, null);
        }

        private void Resistance47000Ohm(object sender, RoutedEventArgs e)
        {
            ChangeResistance(2);
            OnChange?.Invoke(sender, null);
        }

        #endregion Resistance change detection

        #region Stop Deselection

        /// <summary>
        /// Ensure that the items always have a selected item even when clicked on in the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selector = (ListBox)sender;

            // Reached when a click leaves nothing selected. Setting SelectedIndex fires that
            // item's Selected handler, which stores the same code again and raises OnChange.
            if (selector.SelectedItems.Count < 1)
            {
                // The stored codes run 0, 3, 2 against list indexes 0, 1, 2, so each case maps by
                // value. An unknown code leaves nothing selected.
                switch (EcuTester.resistance)
                {
                    case 0:

                        selector.SelectedIndex = 0;
                        break;

                    case 3:

                        selector.SelectedIndex = 1;
                        break;

                    case 2:

                        selector.SelectedIndex = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Ensure that only one item can be selected, deselect the others
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Border must sit directly in the ListBoxItem template, or the cast throws.
            var parent = (ListBoxItem)VisualTreeHelper.GetParent(sender as Border);
            parent.IsSelected = true;
        }

        #endregion Stop Deselection
    }
}
