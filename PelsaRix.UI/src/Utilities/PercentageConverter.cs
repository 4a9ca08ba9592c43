/*
 * A one-way binding converter that multiplies the bound number by the ConverterParameter. For
 * example, a width of 200 with parameter 0.5 gives 100. As a markup extension it hands every XAML
 * use the same lazily created instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace PelsaRix.UI.Utilities
{
    public class PercentageConverter : MarkupExtension, IValueConverter
    {
        private static PercentageConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is XAML text, so it is read with a dot decimal whatever the culture.
            return System.Convert.ToDouble(value) * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Two-way bindings that write back through this converter will throw.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The first XAML use creates the instance, and every later use reuses it.
            return _instance ?? (_instance = new PercentageConverter());
        }
    }
}
