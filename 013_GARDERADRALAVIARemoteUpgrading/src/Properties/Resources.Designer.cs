namespace GARDERA.DRALAVIA.RemoteUpgrading.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GARDERA.DRALAVIA.RemoteUpgrading.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Mqtt_ClientError {
            get {
                return ResourceManager.GetString("Mqtt_ClientError", resourceCulture);
            }
        }
        
        internal static string Mqtt_CommunicateWithServerError {
            get {
                return ResourceManager.GetString("Mqtt_CommunicateWithServerError", resourceCulture);
            }
        }
        
        internal static string Mqtt_ConnAckError {
            get {
                return ResourceManager.GetString("Mqtt_ConnAckError", resourceCulture);
            }
        }
        
        internal static string Mqtt_ConnectServerError {
            get {
                return ResourceManager.GetString("Mqtt_ConnectServerError", resourceCulture);
            }
        }
        
        internal static string Mqtt_InvalidClientId {
            get {
                return ResourceManager.GetString("Mqtt_InvalidClientId", resourceCulture);
            }
        }
        
        internal static string Mqtt_InvalidUserNameOrPassword {
            get {
                return ResourceManager.GetString("Mqtt_InvalidUserNameOrPassword", resourceCulture);
            }
        }
        
        internal static string Mqtt_ServerResponseTimeout {
            get {
                return ResourceManager.GetString("Mqtt_ServerResponseTimeout", resourceCulture);
            }
        }
        
        internal static string Mqtt_ServiceUnavailable {
            get {
                return ResourceManager.GetString("Mqtt_ServiceUnavailable", resourceCulture);
            }
        }
        
        internal static string Mqtt_Unauthorized {
            get {
                return ResourceManager.GetString("Mqtt_Unauthorized", resourceCulture);
            }
        }
        
        internal static string Mqtt_UnsupportableProtocolVersion {
            get {
                return ResourceManager.GetString("Mqtt_UnsupportableProtocolVersion", resourceCulture);
            }
        }
    }
}
