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
    /// Interaction logic for VoltageSelector.xaml
    /// </summary>
    public partial class VoltageSelector : UserControl
    {
        public event EventHandler OnChange;

        public VoltageSelector()
        {
            InitializeComponent();
            DataContext = CurrentState.State;
        }

        /// <summary>
        /// Update the voltage
        /// </summary>
        /// <param name="voltageOffset"></param>
        /// <param name="index"></param>
        private void SetVoltage(short voltageOffset, short index)
        {
            // Offset and amplitude are always written together, so the offset alone identifies the
            // chosen item in the restore switch.
            EcuTester.outputVoltageOffset = voltageOffset;
            EcuTester.outputVoltageAmplitude = index;
        }

        #region Voltage Change detection

        private void Voltage10Vpk(object sender, RoutedEventArgs e)
        {
            // The amplitude argument is 1 for the first item and 2 for the second, one above the
            // list index.
            SetVoltage(47, 1);
            OnChange?.Invoke(sender, null);
        }

        private void Voltage5Vpk(object sender, RoutedEventArgs e)
        {
            SetVoltage(1030, 2);
            OnChange?.Invoke(sender, null);
        }

        #endregion Voltage Change detection

        #region Stop Deselection

        /// <summary>
        /// Ensure that the items always have a seletected item even when clicked on in the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selector = (ListBox)sender;

            // With nothing selected, the stored offset chooses the item: 47 is index 0 and 1030 is
            // index 1. Any other offset leaves the list empty.
            if (selector.SelectedItems.Count < 1)
            {
                switch (EcuTester.outputVoltageOffset)
                {
                    case 47:
                        selector.SelectedIndex = 0;
                        break;

                    case 1030:
                        selector.SelectedIndex = 1;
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
            // As in the other selectors, the Border's visual parent must be the ListBoxItem.
            var parent = (ListBoxItem)VisualTreeHelper.GetParent(sender as Border);
            parent.IsSelected = true;
        }

        #endregion Stop Deselection
    }
}
