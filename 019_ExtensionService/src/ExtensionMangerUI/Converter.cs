/*
 * One-way WPF value converters that turn a bool or a string into a Visibility and format a list
 * entry as a numbered label. Each Convert casts its input and computes the result without keeping
 * state, and each ConvertBack throws NotSupportedException, so bindings using them can only flow
 * from source to target.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Linq.Expressions;
using ExtensionService.Entity;

namespace ExtensionMangerUI
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        #region IValueConverter 成员
        /// <summary>
        /// True gives Visible. False reads the parameter as a Visibility name, matched
        /// case-insensitively, so "Hidden" or "hidden" gives Hidden. A null or unparsable parameter
        /// gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            bool boolValue = (bool)value;

            Visibility trueValue;
            if (boolValue)
            {
                trueValue = Visibility.Visible;
            }
            else if (parameter == null || !Enum.TryParse((string)parameter, true, out trueValue))
            {
                trueValue = Visibility.Collapsed;
            }

            return trueValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class StringToVisibilityConverter : IValueConverter
    {
        #region IValueConverter 成员
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            string str = (string)value;

            Visibility temp;
            // Null and empty strings both collapse. Any other string, even whitespace, is visible.
            if (string.IsNullOrEmpty(str))
            {
                temp = Visibility.Collapsed;
            }
            else
            {
                temp = Visibility.Visible;
            }

            return temp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class IndexConverter : IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is the label text and values[1] a zero-based position. dynamic resolves
            // the addition at run time for the bound type, so order "Tools" with seq 0 gives "1.
            // Tools".
            dynamic order = values[0];
            dynamic seq = values[1];

            return string.Format("{0}. {1}", seq + 1, order);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
