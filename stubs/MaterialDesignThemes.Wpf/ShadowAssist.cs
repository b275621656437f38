// Stands in for the MaterialDesignThemes package, which this project's registry does not serve.
using System;
using System.Windows;

namespace MaterialDesignThemes.Wpf
{
    [Flags]
    public enum ShadowEdges
    {
        Right = 1,
        Bottom = 2,
    }

    /// <summary>
    /// Stores which edges of an element carry a shadow; nothing is drawn for it.
    /// </summary>
    public static class ShadowAssist
    {
        public static readonly DependencyProperty ShadowEdgesProperty = DependencyProperty.RegisterAttached(
            "ShadowEdges", typeof(ShadowEdges), typeof(ShadowAssist), new PropertyMetadata(default(ShadowEdges)));

        public static void SetShadowEdges(DependencyObject element, ShadowEdges value)
        {
            element.SetValue(ShadowEdgesProperty, value);
        }
    }
}
