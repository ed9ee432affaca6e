// Stand-in for the Extended WPF Toolkit (Xceed), not the real library: numeric up/down boxes.
using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    // a text box with up and down buttons holding a number between Minimum and Maximum
    public abstract class NumericUpDown<T> : ContentControl where T : struct, INumber<T>, IMinMaxValue<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(NumericUpDown<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onValueChanged, coerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T), typeof(NumericUpDown<T>),
            new PropertyMetadata(T.MinValue, onRangeChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T), typeof(NumericUpDown<T>),
            new PropertyMetadata(T.MaxValue, onRangeChanged));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(T), typeof(NumericUpDown<T>),
            new PropertyMetadata(T.One));
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(NumericUpDown<T>));

        private TextBox textBox = new TextBox();
        private bool typing;

        /// <summary>
        /// The stub builds its text box and its two repeat buttons in code and sets them as
        /// Content, whereas the real toolkit control takes its text box and spinner buttons from
        /// its control template.
        /// </summary>
        protected NumericUpDown()
        {
            RepeatButton up = new RepeatButton { Content = "\u25B2", FontSize = 6, Focusable = false };
            RepeatButton down = new RepeatButton { Content = "\u25BC", FontSize = 6, Focusable = false };
            up.Click += (s, e) => step(Increment);
            down.Click += (s, e) => step(-Increment);
            textBox.TextChanged += textBox_TextChanged;
            textBox.LostFocus += (s, e) => showValue();
            textBox.PreviewKeyDown += textBox_PreviewKeyDown;

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16) });
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRowSpan(textBox, 2);
            Grid.SetColumn(up, 1);
            Grid.SetColumn(down, 1);
            Grid.SetRow(down, 1);
            grid.Children.Add(textBox);
            grid.Children.Add(up);
            grid.Children.Add(down);
            Content = grid;
            IsTabStop = false;
        }

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T Minimum
        {
            get { return (T)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T Maximum
        {
            get { return (T)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public T Increment
        {
            get { return (T)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private static object coerceValue(DependencyObject d, object value)
        {
            NumericUpDown<T> ud = (NumericUpDown<T>)d;
            if (value == null)
            {
                return null;
            }
            return T.Max(ud.Minimum, T.Min((T)value, ud.Maximum));
        }

        private static void onRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void onValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown<T> ud = (NumericUpDown<T>)d;
            if (!ud.typing)
            {
                ud.showValue();
            }
            ud.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private void showValue()
        {
            textBox.Text = Value.HasValue ? Value.Value.ToString(null, CultureInfo.CurrentCulture) : "";
        }

        private void step(T delta)
        {
            Value = (Value ?? T.Zero) + delta;
        }

        // a number typed in becomes the value; other text is put back when the box loses focus
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            T v;
            if (T.TryParse(textBox.Text, CultureInfo.CurrentCulture, out v))
            {
                typing = true;
                Value = v;
                typing = false;
            }
        }

        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                step(e.Key == Key.Up ? Increment : -Increment);
                e.Handled = true;
            }
        }
    }

    public class IntegerUpDown : NumericUpDown<int>
    {
    }

    public class DoubleUpDown : NumericUpDown<double>
    {
    }

    public class DecimalUpDown : NumericUpDown<decimal>
    {
    }
}
