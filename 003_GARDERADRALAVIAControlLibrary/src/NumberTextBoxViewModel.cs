/*
 * Grid cell view model for a numeric value held as text and shown through a format such as %.2f,
 * %d or %x, which TransformFormatString rewrites into a .NET composite format. Setting ContentStr
 * validates the text against Min and Max, using a ContinuousNumberVerify or, for hex formats, a
 * HexVerify. It then sets IsError and saves the formatted text through the base Save. Reading
 * ContentStr formats the stored text and writes the result back. Reading Max or Min clamps them to
 * the range of the format's type. Format must be set before ContentStr, Max or Min, because those
 * paths call methods on it.
 */
using System;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Description of NumberTextBoxViewModel.
    /// </summary>
    public class NumberTextBoxViewModel : DataGridBaseViewModel
    {
        private string _contentStr;
        private string _unitStr;
        private string _format;
        private double _max;
        private double _min;
        private double _step;

        private ContinuousNumberVerify _verify;
        /// <summary>
        /// Magnitude from which FormatedValue(double) switches a non-integer, non-hex format to
        /// scientific notation.
        /// </summary>
        private readonly float _transformLimit;
        public string ContentStr
        {
            get
            {
                return FormatedValue(this._contentStr);
            }
            set
            {
                // Order matters: CheckValidate must set IsError before FormatedValue runs, because
                // formatting is skipped while IsError is true. Invalid text is therefore saved as
                // typed.
                if (!object.Equals(this._contentStr, value))
                {
                    this._contentStr = value;
                    this.CheckValidate();
                    this.Notify("ContentStr");
                    this.Notify("ContentWidthUnit");
                    // Hex formats pass the formatted text through RemovePrefix with 0x before
                    // saving. Other formats save the formatted text as is.
                    string content = _format.ToLowerInvariant().Contains("x")
                                         ? StringProcessor.RemovePrefix(FormatedValue(this._contentStr), "0x")
                                         : FormatedValue(this._contentStr);
                    Save(content);
                }
            }
        }

        public string Format
        {
            get
            {
                return TransformFormatString(this._format);
            }
            set
            {
                // Max, Min, ContentStr and ContentWidthUnit are notified too, since their getters
                // all depend on the format.
                if (_format != value)
                {
                    _format = value;
                    this.Notify("Format");
                    this.Notify("ContentStr");
                    this.Notify("ContentWidthUnit");
                    this.Notify("Max");
                    this.Notify("Min");
                }
            }
        }

        public double Max
        {
            get
            {
                // Reading Max can clamp it through SetMax, which assigns through the setter and so
                // raises notifications during a get.
                this.SetMax();
                return _max;
            }
            set
            {
                if (this._max != value)
                {
                    this._max = value;
                    this.SetMax();
                    this.Notify("Max");

                    // Keeps the validator's bound in step and re-checks the current text, so
                    // IsError reflects the new range at once.
                    this._verify.Max = value;
                    this.CheckValidate();
                }
            }
        }

        public double Min
        {
            get
            {
                this.SetMin();
                return _min;
            }
            set
            {
                if (this._min != value)
                {
                    this._min = value;
                    this.SetMin();
                    this.Notify("Min");

                    this._verify.Min = value;
                    this.CheckValidate();
                }
            }
        }

        public double Step
        {
            get
            {
                return this._step;
            }
            set
            {
                if (this._step != value)
                {
                    this._step = value;
                    this.Notify("Step");
                }
            }
        }

        public string Unit
        {
            set
            {
                if (_unitStr != value)
                {
                    _unitStr = value;
                    this.Notify("ContentWidthUnit");
                }
            }
        }

        public string ContentWidthUnit
        {
            get
            {
                // For example, text 3.14159 with format %.2f and unit mm gives 3.14mm. A null unit
                // adds nothing.
                return FormatedValue(this._contentStr) + this._unitStr;
            }
        }

        public NumberTextBoxViewModel(Uri uri, RowDataViewModel row, int column)
            : base (uri, row, column)
        {
            this._contentStr = string.Empty;

            _verify = new ContinuousNumberVerify();
            _transformLimit = 1e10f;
        }

        public NumberTextBoxViewModel(Uri uri, RowDataViewModel row, int column, string content, string format, double max, double min, double step, string unit)
            : base(uri, row, column)
        {
            this._contentStr = content;
            this._format = format;
            this._max = max;
            this._min = min;
            this._step = step;
            this._unitStr = unit;
            _transformLimit = 1e10f;

            this._verify = new ContinuousNumberVerify { Min = _min, Max = _max };
        }

        public override void RefreshView()
        {
        }

        private void CheckValidate()
        {
            // Once the format contains x in either case, the validator becomes a HexVerify
            // carrying the current bounds. It is not swapped back if the format later changes.
            if (_format.ToLowerInvariant().Contains("x") && !(_verify is HexVerify))
            {
                _verify = new HexVerify() {Max = _max, Min = _min };
            }
            IsError = !_verify.CheckValidation(_contentStr);
        }

        private string FormatedValue(string content)
        {
            string formatedstring = content;
            if (!IsError && !string.IsNullOrEmpty(this._format))
            {                         
                string transformedformat = TransformFormatString(this._format);
                string innerformat = transformedformat.ToLowerInvariant();
                // The integer branch tests for lowercase d only. The hex branch tests for x in
                // either case, and keeps lowercase digits for x and uppercase digits for X.
                if (transformedformat.Contains("d"))
                {
                    double parsedvalue = 0;
                    // Text that parses is truncated toward zero, so 12.7 with %d gives 12. Null
                    // text formats as 0, and text that does not parse is left as is.
                    if (content == null || double.TryParse(content, out parsedvalue))
                        formatedstring = string.Format(transformedformat, (long)parsedvalue);
                }
                else if (innerformat.Contains("x"))
                {
                    formatedstring = StringProcessor.RemovePrefix(formatedstring, "0x");
                    formatedstring = transformedformat.Contains("x")
                                         ? formatedstring.ToLowerInvariant()
                                         : formatedstring.ToUpperInvariant();
                    formatedstring = StringProcessor.AddPrefix(formatedstring, "0x");
                }
                else
                {
                    // Value of content maybe out of double.MaxValue,
                    // such as 2.0E-2147483658 has 1984471 characters of two number 0.
                    // The below parse is not safe.
                    double outputdouble;
                    if(double.TryParse(content, out outputdouble))
                        formatedstring = string.Format(transformedformat, outputdouble);
                }
                // The formatted text replaces the stored text, so a read normalizes the value
                // without raising a notification or saving.
                _contentStr = formatedstring;
            }

            return formatedstring;
        }

        /// <summary>
        /// Public counterpart for a numeric value. Unlike the string overload, it ignores IsError
        /// and does not touch the stored text.
        /// </summary>
        public string FormatedValue(double content)
        {
            string formatedstring = content.ToString();

            if (!string.IsNullOrEmpty(this._format))
            {
                string transformedformat = TransformFormatString(this._format);
                string innerformat = transformedformat.ToLowerInvariant();
                if (transformedformat.Contains("d"))
                {
                    formatedstring = string.Format(transformedformat, (long)content);
                }
                else if (innerformat.Contains("x"))
                {
                    // Hex output adds the 0x prefix itself; for example, 255 with %x gives 0xff.
                    formatedstring = "0x" + string.Format(transformedformat, (long)content);
                }
                else
                {
                    // For example, 123456789012 with %.2f gives 1.23E+11 instead of fixed-point
                    // digits.
                    if (Math.Abs(content) >= _transformLimit)
                    {
                        formatedstring = string.Format("{0:0.00E+00}", content);
                    }
                    else
                    {
                        formatedstring = string.Format(transformedformat, content);
                    }
                }
            }

            return formatedstring;
        }

        /// <summary>
        /// For hex formats, text accepted by BinaryVerify is read as base 2 and returned in
        /// decimal, so 1011 becomes 11. Rejected text sets IsError and is returned unchanged. Other
        /// formats return the text as is.
        /// </summary>
        private string ReversalFormatedValue(string content)
        {
            string formatedstring = content;
            if (!string.IsNullOrEmpty(this._format))
            {
                string innerformat = TransformFormatString(this._format).ToLowerInvariant();
                if (innerformat.Contains("x"))
                {
                    var binaryVerify = new BinaryVerify { Max = this._max, Min = this._min };
                    if (binaryVerify.CheckValidation(content))
                    {
                        var dd = Convert.ToInt32(content, 2);
                        formatedstring = dd.ToString();
                    }
                    else
                    {
                        this.IsError = true;
                    }
                }
            }
            return formatedstring;
        }

        private string TransformFormatString(string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                // Strips leading % and . characters, then moves the last character to the front as
                // the format specifier. So %.2f becomes {0:f2}, %d becomes {0:d} and %08X becomes
                // {0:X08}. At least one character must remain after trimming, or Last throws.
                string tempformat = format.TrimStart(new char[] { '%' });
                var temp = tempformat.TrimStart(new char[] { '.' });
                return "{0:" + temp.Last() + temp.Substring(0, temp.Length - 1) + "}";
            }
            return format;
        }

        private void SetMax()
        {
            // Integer formats clamp Max to long.MaxValue, hex formats are not clamped, and any
            // other format clamps to float.MaxValue. The clamp goes through the Max setter, whose
            // nested SetMax call finds the value in range and stops.
            if (_format.Contains("d"))
            {
                if (this._max > long.MaxValue)
                {
                    this.Max = long.MaxValue;
                }
            }
            else
            {
                if (_format.ToLowerInvariant().Contains("x"))
                {
                    return;
                }

                if (this._max > float.MaxValue)
                {
                    this.Max = float.MaxValue;
                }
            }
        }

        private void SetMin()
        {
            if (_format.Contains("d"))
            {
                if (this._min < long.MinValue)
                {
                    this.Min = long.MinValue;
                }
            }
            else
            {
                if (_format.ToLowerInvariant().Contains("x"))
                {
                    return;
                }

                if (this._min < float.MinValue)
                {
                    this.Min = float.MinValue;
                }
            }
        }

        public static string TransformToBinaryString(int value, int length)
        {
            var string1 = Convert.ToString(value, 2);
            // PadLeft without a character pads with spaces, so value 5 and length 6 give three
            // spaces then 101.
            string1 = string1.PadLeft(length);
            return string1;
        }

        public static string TransformToBinaryString(int value, double max)
        {
            // The width is the binary length of max converted to an int with rounding. So value 5
            // with max 255 pads to eight digits: 00000101.
            var string2 = Convert.ToString(Convert.ToInt32(max), 2);

            var string1 = Convert.ToString(value, 2);
            string1 = string1.PadLeft(string2.Length, '0');
            return string1;
        }
    }
}
