using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// TextBlock with two flags, IsEdited and IsError, that styles or triggers can bind to.
    /// </summary>
    public class CustomTextBlock : TextBlock
    {
        /// <summary>
        /// Defines the IsEdited dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEditedProperty;

        /// <summary>
        /// Defines the IsError dependency property.
        /// </summary>
        public static readonly DependencyProperty IsErrorProperty;

        /// <summary>
        /// Gets or sets the value that tells whether this TextBlock is edited.
        /// </summary>
        public bool IsEdited
        {
            get { return (bool)this.GetValue(IsEditedProperty); }
            set { this.SetValue(IsEditedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value that indicates whether the text content displayed is an error message.
        /// </summary>
        public bool IsError
        {
            get { return (bool)this.GetValue(IsErrorProperty); }
            set { this.SetValue(IsErrorProperty, value); }
        }

        /// <summary>
        /// Both properties are registered in the static constructor so the fields are set before
        /// any instance exists; each defaults to false.
        /// </summary>
        static CustomTextBlock()
        {
            IsEditedProperty = DependencyProperty.Register("IsEdited", typeof(bool), typeof(CustomTextBlock), new PropertyMetadata(false));
            IsErrorProperty = DependencyProperty.Register("IsError", typeof(bool), typeof(CustomTextBlock), new PropertyMetadata(false));
        }
    }
}
