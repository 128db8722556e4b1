/*
 * User control that mirrors three dependency properties into named inner elements: Text into
 * Content's text, IsEdited into Content's font weight, and IsError into Mark's visibility. It
 * listens through DependencyPropertyDescriptor value-changed handlers rather than property
 * metadata callbacks. The handlers are registered in the constructor, removed on Unloaded and
 * re-added on Loaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Description of CustomTextBlock.
    /// </summary>
    public partial class CustomTextBlock : UserControl
    {
        #region DependencyProperty
        public static readonly DependencyProperty IsEditedProperty = DependencyProperty.Register("IsEdited", typeof(bool), typeof(CustomTextBlock), new PropertyMetadata(false));

        public bool IsEdited
        {
            get { return (bool)GetValue(IsEditedProperty); }
            set { SetValue(IsEditedProperty, value); }
        }

        public static readonly DependencyProperty IsErrorProperty = DependencyProperty.Register("IsError", typeof(bool), typeof(CustomTextBlock), new PropertyMetadata(false));

        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CustomTextBlock), new PropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        /// <summary>
        /// Registering here, and not only on Loaded, tracks values set between construction and the
        /// first load.
        /// </summary>
        public CustomTextBlock()
        {
            InitializeComponent();

            RegisterChangedEvent();

            // The descriptor's value-changed registration keeps a strong reference to this
            // control, so the handlers are removed while it is unloaded.
            this.Unloaded += (sender, args) => { UnRegisterChangedEvent(); };
            this.Loaded += (sender, args) =>
                {
                    // AddValueChanged adds a handler each time it is called. Removing first keeps
                    // the first Loaded after the constructor's registration from attaching every
                    // handler twice.
                    UnRegisterChangedEvent();
                    RegisterChangedEvent();
                    // Pushes the current values into the inner TextBlock after a reload, because
                    // changes made while unloaded were not observed.
                    EditedStateChanged(this, EventArgs.Empty);
                    ErrorStateChanged(this, EventArgs.Empty);
                    TextChanged(this, EventArgs.Empty);
                };
        }

        private void EditedStateChanged(object sender, EventArgs eventArgs)
        {
            Content.FontWeight = IsEdited ? FontWeights.Bold : FontWeights.Normal;
        }

        private void ErrorStateChanged(object sender, EventArgs arg)
        {
            // Collapsed rather than Hidden, so the mark takes no layout space when IsError is
            // false.
            Mark.Visibility = IsError ? Visibility.Visible : Visibility.Collapsed;
        }

        private void TextChanged(object sender, EventArgs arg)
        {
            Content.Text = Text;
        }

        private void RegisterChangedEvent()
        {
            DependencyPropertyDescriptor dpdIsEdited = DependencyPropertyDescriptor.FromProperty(IsEditedProperty, typeof(CustomTextBlock));
            dpdIsEdited.AddValueChanged(this, EditedStateChanged);

            DependencyPropertyDescriptor dpdIsError = DependencyPropertyDescriptor.FromProperty(IsErrorProperty, typeof(CustomTextBlock));
            dpdIsError.AddValueChanged(this, ErrorStateChanged);

            DependencyPropertyDescriptor dpdText = DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(CustomTextBlock));
            dpdText.AddValueChanged(this, TextChanged);
        }

        /// <summary>
        /// Each method-group conversion makes a new delegate, but delegates compare equal by target
        /// and method. So these removals match the ones added in RegisterChangedEvent.
        /// </summary>
        private void UnRegisterChangedEvent()
        {
            DependencyPropertyDescriptor dpdIsEdited = DependencyPropertyDescriptor.FromProperty(IsEditedProperty, typeof(CustomTextBlock));
            dpdIsEdited.RemoveValueChanged(this, EditedStateChanged);

            DependencyPropertyDescriptor dpdIsErro = DependencyPropertyDescriptor.FromProperty(IsErrorProperty, typeof(CustomTextBlock));
            dpdIsErro.RemoveValueChanged(this, ErrorStateChanged);

            DependencyPropertyDescriptor dpdText = DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(CustomTextBlock));
            dpdText.RemoveValueChanged(this, TextChanged);
        }
    }
}
