/*
 * Maps a bool to Visible or Collapsed for bindings, with an optional parameter that inverts the
 * result.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Talnodor.Helpers
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool flag = false;
            // Null or non-bool values count as false, so they give Collapsed.
            if (value is bool)
            {
                flag = (bool)value;
            }
            else if (value is Boolean?)
            {
                Boolean? nullable = (Boolean?)value;
                flag = nullable.GetValueOrDefault();
            }
            // Convert expects a string parameter such as "True"; a value of true with "True" gives
            // Collapsed.
            if ((parameter != null) && bool.Parse((string)parameter))
            {
                flag = !flag;
            }
            if (flag)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool flag = (value is Visibility) && (((Visibility)value) == Visibility.Visible);
            // The parameter is parsed from its text, so the string Convert takes and a boxed bool
            // both work.
            if ((parameter != null) && bool.Parse(parameter.ToString()))
            {
                flag = !flag;
            }
            return flag;
        }
    }
}
