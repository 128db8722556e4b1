namespace GARDERA.DRALAVIA.ParamConfig.Properties {
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GARDERA.DRALAVIA.ParamConfig.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string DataGid_Header_Config {
            get {
                return ResourceManager.GetString("DataGid_Header_Config", resourceCulture);
            }
        }
        
        public static string DataGid_Header_Desc {
            get {
                return ResourceManager.GetString("DataGid_Header_Desc", resourceCulture);
            }
        }
        
        public static string DataGid_Header_Option {
            get {
                return ResourceManager.GetString("DataGid_Header_Option", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string Prompt_CreatingGrid {
            get {
                return ResourceManager.GetString("Prompt_CreatingGrid", resourceCulture);
            }
        }
        
        public static string Prompt_Warn {
            get {
                return ResourceManager.GetString("Prompt_Warn", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string ErrorExistsInConfigs {
            get {
                return ResourceManager.GetString("ErrorExistsInConfigs", resourceCulture);
            }
        }
        
        public static string Prompt_Reading {
            get {
                return ResourceManager.GetString("Prompt_Reading", resourceCulture);
            }
        }
    }
}
