namespace GARDERA.DRALAVIA.TimerRecord.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GARDERA.DRALAVIA.TimerRecord.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string BasicInfo {
            get {
                return ResourceManager.GetString("BasicInfo", resourceCulture);
            }
        }
        
        public static string Browsring {
            get {
                return ResourceManager.GetString("Browsring", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string EnergyBill {
            get {
                return ResourceManager.GetString("EnergyBill", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string ExportExcel {
            get {
                return ResourceManager.GetString("ExportExcel", resourceCulture);
            }
        }
        
        public static string ExportRecord {
            get {
                return ResourceManager.GetString("ExportRecord", resourceCulture);
            }
        }
        
        public static string ExportRecordToWave {
            get {
                return ResourceManager.GetString("ExportRecordToWave", resourceCulture);
            }
        }
        
        public static string ExportWave {
            get {
                return ResourceManager.GetString("ExportWave", resourceCulture);
            }
        }
        
        public static string Generate_ExcelTitle {
            get {
                return ResourceManager.GetString("Generate_ExcelTitle", resourceCulture);
            }
        }
        
        public static string Index_Range_Invalid {
            get {
                return ResourceManager.GetString("Index_Range_Invalid", resourceCulture);
            }
        }
        
        public static string Log_Cancel {
            get {
                return ResourceManager.GetString("Log_Cancel", resourceCulture);
            }
        }
        
        public static string Log_Failed {
            get {
                return ResourceManager.GetString("Log_Failed", resourceCulture);
            }
        }
        
        public static string Log_Success {
            get {
                return ResourceManager.GetString("Log_Success", resourceCulture);
            }
        }
        
        public static string Prompt_DataCountError {
            get {
                return ResourceManager.GetString("Prompt_DataCountError", resourceCulture);
            }
        }
        
        public static string Prompt_FileExit {
            get {
                return ResourceManager.GetString("Prompt_FileExit", resourceCulture);
            }
        }
        
        public static string Prompt_Info {
            get {
                return ResourceManager.GetString("Prompt_Info", resourceCulture);
            }
        }
        
        public static string Prompt_Reading {
            get {
                return ResourceManager.GetString("Prompt_Reading", resourceCulture);
            }
        }
        
        public static string Prompt_Warn {
            get {
                return ResourceManager.GetString("Prompt_Warn", resourceCulture);
            }
        }
        
        public static string Read {
            get {
                return ResourceManager.GetString("Read", resourceCulture);
            }
        }
        
        public static string ReadRecordData {
            get {
                return ResourceManager.GetString("ReadRecordData", resourceCulture);
            }
        }
        
        public static string Record_Count {
            get {
                return ResourceManager.GetString("Record_Count", resourceCulture);
            }
        }
        
        public static string Record_Index {
            get {
                return ResourceManager.GetString("Record_Index", resourceCulture);
            }
        }
        
        public static string Record_IndexRange {
            get {
                return ResourceManager.GetString("Record_IndexRange", resourceCulture);
            }
        }
        
        public static string Record_Interval {
            get {
                return ResourceManager.GetString("Record_Interval", resourceCulture);
            }
        }
        
        public static string Record_Message {
            get {
                return ResourceManager.GetString("Record_Message", resourceCulture);
            }
        }
        
        public static string Record_Time {
            get {
                return ResourceManager.GetString("Record_Time", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string Save_FileName {
            get {
                return ResourceManager.GetString("Save_FileName", resourceCulture);
            }
        }
        
        public static string Save_Path {
            get {
                return ResourceManager.GetString("Save_Path", resourceCulture);
            }
        }
        
        public static string Save_Type {
            get {
                return ResourceManager.GetString("Save_Type", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimerRecord {
            get {
                return ResourceManager.GetString("TimerRecord", resourceCulture);
            }
        }
    }
}
