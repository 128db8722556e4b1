namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Shows a part of the connect dialog only for the link types its parameter names, e.g.
    /// "TcpRtu,Dlt645TcpRtu"; the bound value is <see cref="CommDataViewModel.CommEnum"/>.
    /// </summary>
    public class CommTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var names = (parameter as string ?? string.Empty).Split(',').Select(name => name.Trim());
            return value != null && names.Contains(value.ToString()) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
