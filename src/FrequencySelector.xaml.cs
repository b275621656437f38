/*
 * Lets the user pick one of four fixed frequency values, writing the chosen value into the shared
 * EcuTester.frequency and raising OnChange afterwards. Select marks the list item matching a given
 * value. The selection-changed handler puts the matching item back whenever the list is left with
 * nothing selected. The mouse-down handler selects the clicked item's container, so choosing an
 * item always selects it.
 */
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
    /// Interaction logic for FrequencySelector.xaml
    /// </summary>
    public partial class FrequencySelector : UserControl
    {
        /// <summary>
        /// Raised after each frequency click with null event args, once EcuTester.frequency already
        /// holds the new value.
        /// </summary>
        public event EventHandler OnChange;

        public FrequencySelector()
        {
            InitializeComponent();
            // Bindings resolve against the shared CurrentState.State object.
            DataContext = CurrentState.State;
        }

        /// <summary>
        /// Update the frequency
        /// </summary>
        /// <param name="freq"></param>
        private void SetFrequency(short freq)
        {
            EcuTester.frequency = freq;
        }

        /// <summary>
        /// All four items are cleared first, so at most one ends up selected; a value outside the
        /// four cases leaves none selected.
        /// </summary>
        public void Select(short freq)
        {
            F25Hz.IsSelected = false;
            F10Hz.IsSelected = false;
            F5Hz.IsSelected = false;
            F2Hz5.IsSelected = false;
            switch (freq)
            {
                case 42:
                    F25Hz.IsSelected = true;
                    break;

                case 1908:
                    F10Hz.IsSelected = true;
                    break;

                case 21390:
                    F5Hz.IsSelected = true;
                    break;

                case 26580:
                    F2Hz5.IsSelected = true;
                    break;
            }
        }

        #region Frequency Change detection

        private void Frequency25Hertz(object sender, RoutedEventArgs routedEventArgs)
        {
            SetFrequency(42);
            // The value is set before the event fires, so subscribers read the new frequency.
            OnChange?.Invoke(sender, null);
        }

        private void Frequency10Hertz(object sender, RoutedEventArgs routedEventArgs)
        {
            SetFrequency(1908);
            OnChange?.Invoke(sender, null);
        }

        private void Frequency5Hertz(object sender, RoutedEventArgs routedEventArgs)
        {
            SetFrequency(21390);
            OnChange?.Invoke(sender, null);
        }

        private void Frequency2Hertz5(object sender, RoutedEventArgs routedEventArgs)
        {
            SetFrequency(26580);
            OnChange?.Invoke(sender, null);
        }

        #endregion Frequency Change detection

        #region Stop deselection

        /// <summary>
        /// Ensure that the items always have a seletected item even when clicked on in the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler expects to be attached to a ListBox; the cast fails for any other
            // sender.
            var selector = (ListBox)sender;

            // Runs only when the selection is emptied, restoring the index that matches the stored
            // value: 42 gives 0, 1908 gives 1, 21390 gives 2, 26580 gives 3; any other value
            // leaves the list empty.
            if (selector.SelectedItems.Count < 1)
            {
                switch (EcuTester.frequency)
                {
                    case 42:
                        selector.SelectedIndex = 0;
                        break;

                    case 1908:
                        selector.SelectedIndex = 1;
                        break;

                    case 21390:
                        selector.SelectedIndex = 2;
                        break;

                    case 26580:
                        selector.SelectedIndex = 3;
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
            // The Border must sit directly inside a ListBoxItem for this cast to yield the item.
            var parent = (ListBoxItem)VisualTreeHelper.GetParent(sender as Border);
            parent.IsSelected = true;
        }

        #endregion Stop deselection
    }
}
