// Stand-in for the Extended WPF Toolkit (Xceed), not the real library: a drop-down of colour swatches.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    // lists the named colours; a colour set from code that is not listed is added
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onSelectedColorChanged));
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public ColorPicker()
        {
            // Unlike the toolkit's ColorPicker, which is a Control with its own popup of standard
            // and available colours, this stub is a ComboBox. Its items are one SolidColorBrush
            // per public static property of Colors, each drawn as a 14-pixel swatch.
            foreach (PropertyInfo p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Items.Add(new SolidColorBrush((Color)p.GetValue(null)));
            }
            FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(Rectangle.HeightProperty, 14.0);
            swatch.SetValue(Rectangle.StrokeProperty, Brushes.Gray);
            swatch.SetBinding(Rectangle.FillProperty, new Binding());
            ItemTemplate = new DataTemplate { VisualTree = swatch };
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            showColor();
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        // the colour as text (#AARRGGBB), which ColorConverter reads back
        public string SelectedColorText
        {
            get { return SelectedColor.ToString(); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private static void onSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker cp = (ColorPicker)d;
            cp.showColor();
            cp.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }

        private void showColor()
        {
            foreach (SolidColorBrush b in Items)
            {
                if (b.Color == SelectedColor)
                {
                    SelectedItem = b;
                    return;
                }
            }
            SelectedIndex = Items.Add(new SolidColorBrush(SelectedColor));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is SolidColorBrush)
            {
                SelectedColor = ((SolidColorBrush)SelectedItem).Color;
            }
        }
    }
}
