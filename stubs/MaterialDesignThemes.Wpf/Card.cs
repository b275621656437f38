// Stands in for the MaterialDesignThemes package, which this project's registry does not serve.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// A plain content control in place of the package's card.
    /// </summary>
    public class Card : ContentControl
    {
    }
}
