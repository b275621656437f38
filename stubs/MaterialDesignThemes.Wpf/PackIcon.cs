// Stands in for the MaterialDesignThemes package, which this project's registry does not serve.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        Download,
        Delete,
        Plus,
        MagnifyMinus,
        Refresh,
        MagnifyPlus,
    }

    /// <summary>
    /// Shows a short text symbol for its kind in place of the package's vector icon.
    /// </summary>
    public class PackIcon : TextBlock
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            "Kind", typeof(PackIconKind), typeof(PackIcon),
            new PropertyMetadata(PackIconKind.Download, (d, e) => ((PackIcon)d).Text = Symbol((PackIconKind)e.NewValue)));

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        public PackIcon()
        {
            Text = Symbol(Kind);
        }

        private static string Symbol(PackIconKind kind)
        {
            switch (kind)
            {
                case PackIconKind.Download: return "\u2193";
                case PackIconKind.Delete: return "\u2715";
                case PackIconKind.Plus: return "+";
                case PackIconKind.MagnifyMinus: return "\u2296";
                case PackIconKind.Refresh: return "\u21BB";
                case PackIconKind.MagnifyPlus: return "\u2295";
                default: return "?";
            }
        }
    }
}
