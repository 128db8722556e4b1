using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///     A dependency object that can track changes to a property on a dependency object
    /// </summary>
    public sealed class PropertyChangeNotifier : DependencyObject, IDisposable
    {
        #region Public Methods

        /// <summary>
        ///     Initalises a new instance of PropertyChangeNotifier
        /// </summary>
        /// <param name="propertySource">
        ///     The object to monitor for property changes
        /// </param>
        /// <param name="path">
        ///     The proeprty to monitor
        /// </param>
        public PropertyChangeNotifier(DependencyObject propertySource, string path)
            : this(propertySource, new PropertyPath(path))
        {
        }

        /// <summary>
        ///     Initalises a new instance of PropertyChangeNotifier
        /// </summary>
        /// <param name="propertySource">
        ///     The object to monitor for property changes
        /// </param>
        /// <param name="property">
        ///     The proeprty to monitor
        /// </param>
        public PropertyChangeNotifier(DependencyObject propertySource, DependencyProperty property) 
            : this(propertySource,new PropertyPath(property))
        {
        }

        /// <summary>
        ///     Initalises a new instance of PropertyChangeNotifier
        /// </summary>
        /// <param name="propertySource">
        ///     The object to monitor for property changes
        /// </param>
        /// <param name="property">
        ///     The proeprty to monitor
        /// </param>
        public PropertyChangeNotifier(DependencyObject propertySource, PropertyPath property)
        {
            // Both arguments are required because the binding built below needs a source and a
            // path.
            if (propertySource == null)
            {
                throw new ArgumentNullException("propertySource");
            }
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            // A weak reference is held so that the notifier alone never keeps the watched object
            // alive.
            this._propertySource = new WeakReference(propertySource);

            // Create the OneWay binding
            Binding binding = new Binding();
            binding.Path = property;
            binding.Mode = BindingMode.OneWay;
            // The binding's Source is a strong reference, so the source stays reachable until
            // Dispose clears the binding.
            binding.Source = propertySource;
            // The OneWay binding copies every change of the watched property into Value, and
            // Value's change callback raises ValueChanged.
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }
        #endregion

        #region Public Properties

        /// <summary>
        ///     Returns the object being listened to for changes
        /// </summary>
        public DependencyObject PropertySource
        {
            get
            {       
                try
                {
                    // Returns null once the source has been collected; a target of another type
                    // also yields null.
                    return _propertySource.IsAlive?this._propertySource.Target as DependencyObject:null;
                }
                catch 
                {
                    return null;
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This fires only when the bound value really changes, so setting the same value twice
        /// does not raise the event.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyChangeNotifier p = (PropertyChangeNotifier)d;

            // fire the ValueChanged event
            if (p.ValueChanged != null)
            {
                p.ValueChanged(p, EventArgs.Empty);
            }
        }

        #endregion

        #region Private Fields

        private readonly WeakReference _propertySource;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Returns/sets the value of the property
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        [Description("Returns/sets the value of the property")]
        public object Value
        {
            set
            {
                SetValue(ValueProperty, value);
            }
            get
            {
                return GetValue(ValueProperty);
            }
        }
        #endregion

        #region Public Events

        /// <summary>
        ///     Fired when the value has changed
        /// </summary>
        public event EventHandler ValueChanged;
        #endregion

        #region Public Fields

        /// <summary>
        ///     Value dependency property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(PropertyChangeNotifier), new FrameworkPropertyMetadata((object)null, new PropertyChangedCallback(OnPropertyChanged)));

        #endregion

        public void Dispose()
        {
            // Clearing the binding is the only cleanup; afterwards ValueChanged is not raised any
            // more by source changes.
            BindingOperations.ClearBinding(this, ValueProperty);
        }
    }
}
