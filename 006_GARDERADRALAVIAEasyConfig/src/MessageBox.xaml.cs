/*
 * A WPF replacement for the system message box. The constructor shows only the buttons for the
 * requested MessageBoxButton, loads an icon for the MessageImage, and sets the title, text and
 * owner. Each button handler writes the outcome to both Result and DialogResult and then closes
 * the window. Result stays readable after the window closes, so callers can tell Yes/OK (true), No
 * (false) and a YesNoCancel Cancel (null) apart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GARDERA.ZENRIREX.Framework.Presentation;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// MessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBox
    {
        /// <summary>
        /// Chosen button layout. SetButtonState uses it to pick visible buttons, and
        /// CancelBtn_Click uses it to decide whether Cancel means false or null.
        /// </summary>
        private readonly MessageBoxButton _buttonState;
        /// <summary>
        /// Chosen icon kind, which SetImageState reads.
        /// </summary>
        private readonly MessageImage _imageState;
        
        /// <summary>
        /// Value of button which user click, true if YesButton click,
        /// false if NoButton or CancelButton click.
        /// </summary>
        public bool? Result { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBox"/> class.
        /// </summary>
        public MessageBox()
        {
            // Only records the OK/Information state and a default title. SetButtonState and
            // SetImageState are not called, so buttons and image stay as the markup declares them,
            // and Owner is not set.
            this.InitializeComponent();
            _buttonState = MessageBoxButton.OK;
            _imageState = MessageImage.Information;
            Title = Properties.Resources.Prompt;
            Result = null;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBox"/> class.
        /// </summary>
        /// <param name = "title">Title of MessageBox.</param>
        /// <param name = "content">Content of MessageBox.</param>
        /// <param name = "button">MessageBoxButton of MessageBox.</param>
        /// <param name = "image">MessageImage of MessageBox.</param>
        public MessageBox(string title, string content,
            MessageBoxButton button = MessageBoxButton.OK,
            MessageImage image= MessageImage.Information)
        {
            this.InitializeComponent();
            // Any exception thrown while the box is being configured is caught and dropped. The
            // window still opens with whatever state was applied before the throw.
            try 
            {
                // The state field has to be assigned before SetButtonState runs, because that
                // method reads the field and not the parameter.
                _buttonState = button;
                SetButtonState();
                _imageState = image;
                SetImageState();
                // The title gets a leading space, so passing "Save" shows " Save".
                this.Title = " " + title;
                this.Content.Text = content;
                // The tooltip repeats the full text, so a long message that is cut off in the
                // layout can still be read by hovering over it.
                this.Content.ToolTip = content;
                this.Owner = WorkbenchSingleton.MainWindow; 
                Result = null;
            }
            catch (Exception) 
            {  
            }
           
        }

        public MessageBox(Window owner, string title, string content,
            MessageBoxButton button = MessageBoxButton.OK,
            MessageImage image = MessageImage.Information)
            : this(title, content, button, image)
        {
            // Runs after the chained constructor has set Owner to the main window, so the caller's
            // owner replaces it.
            this.Owner = owner;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs in SourceInitialized, when the native window handle exists, which an icon
            // change at the window level needs.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Each case sets all four buttons' Visibility, so no earlier state carries over. IsDefault
        /// marks the button that Enter activates: OK for the OK layouts, Yes for the Yes/No
        /// layouts. Any other enum value falls back to the plain OK layout.
        /// </summary>
        private void SetButtonState()
        {
            if (_buttonState == MessageBoxButton.OK)
            {
                OKBtn.Visibility = Visibility.Visible;
                YesBtn.Visibility = Visibility.Collapsed;
                NoBtn.Visibility = Visibility.Collapsed;
                CancelBtn.Visibility = Visibility.Collapsed;
                OKBtn.IsDefault = true;
            }
            else if (_buttonState == MessageBoxButton.OKCancel)
            {
                OKBtn.Visibility = Visibility.Visible;
                CancelBtn.Visibility = Visibility.Visible;
                YesBtn.Visibility = Visibility.Collapsed;
                NoBtn.Visibility = Visibility.Collapsed;
                OKBtn.IsDefault = true;
            }
            else if (_buttonState == MessageBoxButton.YesNo)
            {
                YesBtn.Visibility = Visibility.Visible;
                NoBtn.Visibility = Visibility.Visible;
                OKBtn.Visibility = Visibility.Collapsed;
                CancelBtn.Visibility = Visibility.Collapsed;
                YesBtn.IsDefault = true;
            }
            else if(_buttonState == MessageBoxButton.YesNoCancel)
            {
                YesBtn.Visibility = Visibility.Visible;
                NoBtn.Visibility = Visibility.Visible;
                CancelBtn.Visibility = Visibility.Visible;
                OKBtn.Visibility = Visibility.Collapsed;
                YesBtn.IsDefault = true;
            }
            else
            {
                OKBtn.Visibility = Visibility.Visible;
                YesBtn.Visibility = Visibility.Collapsed;
                NoBtn.Visibility = Visibility.Collapsed;
                CancelBtn.Visibility = Visibility.Collapsed;
                OKBtn.IsDefault = true;
            }
        }

        private void SetImageState()
        {
            // None collapses the image. Information and any unlisted value both load Caution.png.
            // The pack URIs point to resources built into this assembly, so a missing resource
            // shows up only when the image is loaded.
            switch (_imageState)
            {
                case MessageImage.None:
                    Image.Visibility = Visibility.Collapsed;
                    break;
                case MessageImage.Information:
                    Image.Source = new BitmapImage(
                        new System.Uri("pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/MessageBox/Caution.png"));
                    break;
                case MessageImage.Ask:
                    Image.Source = new BitmapImage(
                        new System.Uri("pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/MessageBox/Ask.png"));
                    break;
                case MessageImage.Warn:
                    Image.Source = new BitmapImage(
                        new System.Uri("pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/MessageBox/Warning.png"));
                    break;
                case MessageImage.Success:
                    Image.Source = new BitmapImage(
                        new System.Uri("pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/MessageBox/Success.png"));
                    break;
                case MessageImage.Failed:
                    Image.Source = new BitmapImage(
                        new System.Uri("pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/MessageBox/Error.png"));
                    break;
                default:
                    Image.Source = new BitmapImage(
                        new System.Uri("pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/MessageBox/Caution.png"));
                    break;
            }
        }
        
    
        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            // Setting DialogResult on a window opened with ShowDialog ends the modal loop. Result
            // keeps the same value for callers that read the property instead.
            DialogResult = true;
            this.Close();
        }
        
        private void NoBtn_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            DialogResult = false;
            this.Close();
        }
        
        /// <summary>
        /// OK reports the same as Yes: true.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            DialogResult = true;
            this.Close();
        }
        
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel means "undecided" (null) only when a separate No exists. Under OKCancel it
            // maps to false, so a caller testing Result == true treats Cancel as a refusal. For
            // example, YesNoCancel plus Cancel gives null, while OKCancel plus Cancel gives false.
            if (_buttonState == MessageBoxButton.YesNoCancel)
            {
                Result = null;
                DialogResult = null;
            }
            else
            {
                Result = false;
                DialogResult = false;
            }
            this.Close();
        }
    }
}
