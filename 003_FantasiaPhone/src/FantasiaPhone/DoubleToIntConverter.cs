/*
 * Binding converter that truncates a double toward zero (2.9 becomes 2, -2.9 becomes -2) and maps
 * null to 0. It works one way only.
 */
using System;
using System.Windows.Data;

namespace FantasiaPhone
{
    public class DoubleToIntConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return 0;

            // Unboxing needs a boxed double; any other boxed type throws InvalidCastException.
            return (int)((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
