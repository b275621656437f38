using ECUTesterSoftware.Data;
using ECUTesterSoftware.Hardware;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ECUTesterSoftware.Controls.Settings.Selectors
{
    public partial class ToleranceSelector : UserControl
    {
        #region Events

        public event EventHandler OnChange;

        #endregion
        public ToleranceSelector()
        {
            InitializeComponent();
            DataContext = CurrentState.State;
        }

        /// <summary>
        /// Tolerance button event with 1 value
        /// </summary>
        private void ToleranceOne(object sender, RoutedEventArgs e)
        {
            // Both tolerances are always set to the same value.
            EcuTester.channelATolerance = EcuTester.tolerance = 1;
            // When the value changes, moving the slider raises RangeBase_OnValueChanged. That
            // handler raises OnChange and refreshes ToleranceText.
            ToleranceValue.Value = 1;
        }

        /// <summary>
        /// Tolerance button event with 5 value
        /// </summary>
        private void ToleranceFive(object sender, RoutedEventArgs e)
        {
            EcuTester.channelATolerance = EcuTester.tolerance = 5;
            ToleranceValue.Value = 5;
        }

        /// <summary>
        /// Tolerance button event with 10 value
        /// </summary>
        private void ToleranceTen(object sender, RoutedEventArgs e)
        {
            EcuTester.channelATolerance = EcuTester.tolerance = 10;
            ToleranceValue.Value = 10;
        }

        /// <summary>
        /// On tolerance slider change.
        /// </summary>
        private void RangeBase_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates, so a slider value of 4.7 becomes 4.
            EcuTester.channelATolerance = EcuTester.tolerance = (int)((Slider)sender).Value;
            // The slider is passed as sender, and the event args are null.
            OnChange?.Invoke(sender, null);
            CurrentState.State.NotifyPropertyChanged("ToleranceText");
        }

        /// <summary>
        /// Allows us to update the tolerance slider UI from outside without causing another value change.
        /// </summary>
        public void UpdateToleranceSlider(int value)
        {
            ToleranceValue.Value = value;
        }
    }
}
