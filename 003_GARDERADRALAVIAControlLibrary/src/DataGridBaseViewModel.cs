/*
 * Base view model for one grid cell bound to a configuration record, identified by a record Uri
 * plus its row view model and column index. Four flags track edit, error, search and selection
 * state, and each setter raises a notification only on an actual change. Search and selection also
 * notify BlackGroundColor, because that brush is derived from both. Save writes a new value into
 * the record's offline file config or online device config. The file also holds IValueConverter
 * classes that turn bools, strings and row levels into visibility, font weight and margin for
 * bindings.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ControlLibrary.Properties;
using GARDERA.ZENRIREX.Framework;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Description of DataGridBaseViewModel.
    /// </summary>
    public abstract class DataGridBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields. Change them only through the properties so that notifications are
        /// raised.
        /// </summary>
        private bool _isEdited;
        private bool _isError;
        private bool _isSearched;
        private bool _isSelected;

        /// <summary>
        /// 参数值是否被编辑.
        /// It is true if parameter value is changed.
        /// </summary>
        public bool IsEdited
        {
            get
            {
                return _isEdited;
            }
            set
            {
                // The equality guard stops redundant PropertyChanged events, so setting the same
                // value twice raises nothing.
                if (_isEdited != value)
                {
                    _isEdited = value;
                    Notify("IsEdited");
                }
            }
        }

        /// <summary>
        /// 参数值是否越界.
        /// It is true if parameter value is overrun the limit.
        /// </summary>
        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                if (_isError != value)
                {
                    _isError = value;
                    Notify("IsError");
                }
            }
        }

        /// <summary>
        /// 参数是否被搜索到.
        /// It is true if parameter is searched.
        /// </summary>
        public bool IsSearched
        {
            get
            {
                return _isSearched;
            }
            set
            {
                if (_isSearched != value)
                {
                    _isSearched = value;
                    Notify("IsSearched");
                    // BlackGroundColor has no setter, so it must be notified wherever its inputs
                    // change.
                    Notify("BlackGroundColor");
                }
            }
        }

        /// <summary>
        /// 被选中参数所在行的单元格背景色标记，被选中表格背景色为深黄，未被选中背景色为浅黄.
        /// The backgroud color of selected cell of row is deep-yellow, and the backgroud color of unselected row is light-yellow.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    Notify("IsSelected");
                    Notify("BlackGroundColor");
                }
            }
        }

        /// <summary>
        /// ListBox's BackGroud's Color
        /// </summary>
        public Brush BlackGroundColor
        {
            // Only searched cells get a background. Searched and selected gives the first brush,
            // searched and unselected the second, and an unsearched cell returns null. A new brush
            // is created on each read.
            get
            {
                if (_isSearched)
                {
                    if (IsSelected)
                    {
                        return new SolidColorBrush(Color.FromRgb(0xC8, 0xC8, 0x32));
                    }
                    else
                    {
                        return new SolidColorBrush(Color.FromRgb(0xE6, 0xEB, 0x98));
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Set once in the constructor. Save uses its HostKind to pick the config store.
        /// </summary>
        public Uri RecordUri { get; private set; }

        public RowDataViewModel Row { get; private set; }

        public int ColumnIndex { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="recordUri">参数的URI</param>
        /// <param name="row">视图行</param>
        /// <param name="columnIndex">视图列</param>
        protected DataGridBaseViewModel(Uri recordUri, RowDataViewModel row, int columnIndex)
        {
            this.RecordUri = recordUri;
            this.Row = row;
            this.ColumnIndex = columnIndex;
            this._isSearched = false;
        }

        /// <summary>
        /// Writes the value into the config entry that RecordUri points to. Only file-hosted
        /// records get IsEdited recomputed; online records leave it unchanged. Any exception
        /// is shown to the user and logged rather than rethrown, so callers never see a failed
        /// save.
        /// </summary>
        protected void Save(string value)
        {
            try
            {
                // For a file-hosted record, the in-memory config value is updated first. IsEdited
                // is then set from the offline device's IsConfigDirty check on the same Uri and
                // value.
                if (RecordUri.HostKind == Uri.UriHostKind.ConfigFile)
                {
                    ParameterConfig config = OfflineConfigService.GetConfigData(RecordUri);

                    // A missing config entry skips the write, but the dirty check below still
                    // runs.
                    if (config != null)
                    {
                        config.Value = value;
                    }
                    // If GetConfigFileByUri throws or returns null, the exception lands in the
                    // catch below and is shown to the user.
                    var offlineDev = OfflineConfigService.GetConfigFileByUri(RecordUri).OfflineDevice;
                    if (offlineDev != null)
                    {
                        this.IsEdited = offlineDev.IsConfigDirty(RecordUri, value);
                    }
                }
                else if (RecordUri.HostKind == Uri.UriHostKind.OnlineDevice)
                {
                    // Online records only update the config value, and IsEdited stays as it was.
                    // Any other host kind falls through both branches with no effect.
                    ParameterConfig config = OnlineConfigService.GetConfigData(RecordUri);

                    if (config != null)
                    {
                        config.Value = value;
                    }
                }
            }
            catch (Exception error)
            {
                // The user sees only the message, while the log gets only the stack trace.
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, error.Message, MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(error.StackTrace);
            }
        }
    }

    /// <summary>
    /// Maps true to Visible and false to Collapsed; a null or non-bool value throws
    /// InvalidCastException from the unboxing cast. ConvertBack returns null, so this converter
    /// suits one-way bindings only.
    /// </summary>
    public class BoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            var con = (bool) value;
            var visibility = con ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return null;
        }
    }

    /// <summary>
    /// Inverse of BoolToVisibilityConverter: true collapses and false shows, with the same cast
    /// rules.
    /// </summary>
    public class BoolToVisibilityConverter1 : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            var con = (bool)value;
            var reverseVisibility = con ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            return reverseVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return null;
        }
    }


    /// <summary>
    /// Description of StringToVisibilityConverter.
    /// </summary>
    public class StringToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // A non-string value throws InvalidCastException. Null and empty strings both
            // collapse.
            var con = (string) value;
            System.Windows.Visibility visibility;
            if (string.IsNullOrEmpty(con))
            {
                visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                visibility = System.Windows.Visibility.Visible;
            }
            return visibility;
        }

        // No need to implement converting back on a one-way binding 
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return null;
        }
    }

    /// <summary>
    /// RowLevel与Margin之间的转换
    /// </summary>
    public class RowLevelToMarginConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a Thickness target is accepted; any other target type throws.
            if (targetType != typeof(System.Windows.Thickness))
            {
                throw new System.InvalidOperationException();
            }

            var rowlevel =  (int)value;
            // Indents by 20 units per level on the left only, so level 3 gives Left 60 and zero on
            // the other sides. A non-int value throws on unboxing.
            var thickness = new System.Windows.Thickness {Left = (double) rowlevel*20};

            return thickness;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

    public class BoolToFontWeightConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Checks both the value and the target type before converting, and throws
            // InvalidOperationException instead of a cast error.
            if (!(value is bool) || targetType != typeof(System.Windows.FontWeight))
            {
                throw new System.InvalidOperationException();
            }

            return (bool)value? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

}
