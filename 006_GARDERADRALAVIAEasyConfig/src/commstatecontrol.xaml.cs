/*
 * A user control exposing three dependency properties that can be bound or set from outside: the
 * communication icon state, defaulting to Idle, and Sending and Receiving flags, defaulting to
 * false. The constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Controls;
using System.Windows.Media.Animation;
using System.Timers;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public partial class CommStateControl : UserControl
    {
        /// <summary>
        /// The properties are registered without change callbacks, so setting them only stores the
        /// value.
        /// </summary>
        public static readonly DependencyProperty CommIconStateProperty = DependencyProperty.Register("CommIconState", typeof(CommState), typeof(CommStateControl), new PropertyMetadata(CommState.Idle));
        public static readonly DependencyProperty SendingProperty = DependencyProperty.Register("Sending", typeof(bool), typeof(CommStateControl), new PropertyMetadata(false));
        public static readonly DependencyProperty ReceivingProperty = DependencyProperty.Register("Receiving", typeof(bool), typeof(CommStateControl), new PropertyMetadata(false));

        /// <summary>
        /// These wrappers just call GetValue and SetValue. Bindings write through the property
        /// system directly and bypass these setters.
        /// </summary>
        public CommState CommIconState
        {
            get { return (CommState)GetValue(CommIconStateProperty); }
            set { SetValue(CommIconStateProperty, value); }
        }
        public bool Sending
        {
            get { return (bool)GetValue(SendingProperty); }
            set { SetValue(SendingProperty, value); }
        }
        public bool Receiving
        {
            get { return (bool)GetValue(ReceivingProperty); }
            set { SetValue(ReceivingProperty, value); }
        }

        public CommStateControl()
        {
            InitializeComponent();
        }
    }
}
