// Stands in for the MaterialDesignThemes package, which this project's registry does not serve.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public class DialogOpenedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Empty in this stub, so a handler can neither cancel the close nor read a parameter, unlike
    /// the package's closing arguments.
    /// </summary>
    public class DialogClosingEventArgs : EventArgs
    {
    }

    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    /// <summary>
    /// Collapsed while closed, so it never blocks the window under it. Open, it covers its area
    /// with a dimmed backdrop and shows DialogContent centred.
    /// </summary>
    public class DialogHost : ContentControl
    {
        private static readonly ControlTemplate OpenTemplate = CreateTemplate();

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(DialogHost), new PropertyMetadata(false, IsOpenChanged));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            "DialogContent", typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        public event DialogOpenedEventHandler DialogOpened;

        public event DialogClosingEventHandler DialogClosing;

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        public DialogHost()
        {
            Template = OpenTemplate;
            Visibility = Visibility.Collapsed;
        }

        private static void IsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (DialogHost)d;
            if ((bool)e.NewValue)
            {
                host.Visibility = Visibility.Visible;
                host.DialogOpened?.Invoke(host, new DialogOpenedEventArgs());
            }
            else
            {
                host.Visibility = Visibility.Collapsed;
                host.DialogClosing?.Invoke(host, new DialogClosingEventArgs());
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            var backdrop = new FrameworkElementFactory(typeof(Grid));
            backdrop.SetValue(Panel.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));

            var card = new FrameworkElementFactory(typeof(Border));
            card.SetValue(Border.BackgroundProperty, SystemColors.WindowBrush);
            card.SetValue(Border.PaddingProperty, new Thickness(16));
            card.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            card.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            backdrop.AppendChild(card);

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty,
                new Binding("DialogContent") { RelativeSource = RelativeSource.TemplatedParent });
            card.AppendChild(content);

            // Only DialogContent is presented, never the host's own Content, so that Content is
            // not shown even while open; the package's host always shows its Content under the
            // dialog.
            var template = new ControlTemplate(typeof(DialogHost)) { VisualTree = backdrop };
            template.Seal();
            return template;
        }
    }
}
