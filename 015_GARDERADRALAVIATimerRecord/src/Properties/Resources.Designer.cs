namespace GARDERA.DRALAVIA.TimerRecord.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BasicInfo {
            get {
                return ResourceManager.GetString("BasicInfo", resourceCulture);
            }
        }
        
        internal static string Browsring {
            get {
                return ResourceManager.GetString("Browsring", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string EnergyBill {
            get {
                return ResourceManager.GetString("EnergyBill", resourceCulture);
            }
        }
        
        internal static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        internal static string ExportExcel {
            get {
                return ResourceManager.GetString("ExportExcel", resourceCulture);
            }
        }
        
        internal static string ExportRecord {
            get {
                return ResourceManager.GetString("ExportRecord", resourceCulture);
            }
        }
        
        internal static string ExportRecordToWave {
            get {
                return ResourceManager.GetString("ExportRecordToWave", resourceCulture);
            }
        }
        
        internal static string ExportWave {
            get {
                return ResourceManager.GetString("ExportWave", resourceCulture);
            }
        }
        
        internal static string Generate_ExcelTitle {
            get {
                return ResourceManager.GetString("Generate_ExcelTitle", resourceCulture);
            }
        }
        
        internal static string Index_Range_Invalid {
            get {
                return ResourceManager.GetString("Index_Range_Invalid", resourceCulture);
            }
        }
        
        internal static string Log_Cancel {
            get {
                return ResourceManager.GetString("Log_Cancel", resourceCulture);
            }
        }
        
        internal static string Log_Failed {
            get {
                return ResourceManager.GetString("Log_Failed", resourceCulture);
            }
        }
        
        internal static string Log_Success {
            get {
                return ResourceManager.GetString("Log_Success", resourceCulture);
            }
        }
        
        internal static string Prompt_DataCountError {
            get {
                return ResourceManager.GetString("Prompt_DataCountError", resourceCulture);
            }
        }
        
        internal static string Prompt_FileExit {
            get {
                return ResourceManager.GetString("Prompt_FileExit", resourceCulture);
            }
        }
        
        internal static string Prompt_Info {
            get {
                return ResourceManager.GetString("Prompt_Info", resourceCulture);
            }
        }
        
        internal static string Prompt_Reading {
            get {
                return ResourceManager.GetString("Prompt_Reading", resourceCulture);
            }
        }
        
        internal static string Prompt_Warn {
            get {
                return ResourceManager.GetString("Prompt_Warn", resourceCulture);
            }
        }
        
        internal static string Read {
            get {
                return ResourceManager.GetString("Read", resourceCulture);
            }
        }
        
        internal static string ReadRecordData {
            get {
                return ResourceManager.GetString("ReadRecordData", resourceCulture);
            }
        }
        
        internal static string Record_Count {
            get {
                return ResourceManager.GetString("Record_Count", resourceCulture);
            }
        }
        
        internal static string Record_Index {
            get {
                return ResourceManager.GetString("Record_Index", resourceCulture);
            }
        }
        
        internal static string Record_IndexRange {
            get {
                return ResourceManager.GetString("Record_IndexRange", resourceCulture);
            }
        }
        
        internal static string Record_Interval {
            get {
                return ResourceManager.GetString("Record_Interval", resourceCulture);
            }
        }
        
        internal static string Record_Message {
            get {
                return ResourceManager.GetString("Record_Message", resourceCulture);
            }
        }
        
        internal static string Record_Time {
            get {
                return ResourceManager.GetString("Record_Time", resourceCulture);
            }
        }
        
        internal static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        internal static string Save_FileName {
            get {
                return ResourceManager.GetString("Save_FileName", resourceCulture);
            }
        }
        
        internal static string Save_Path {
            get {
                return ResourceManager.GetString("Save_Path", resourceCulture);
            }
        }
        
        internal static string Save_Type {
            get {
                return ResourceManager.GetString("Save_Type", resourceCulture);
            }
        }
        
        internal static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        internal static string TimerRecord {
            get {
                return ResourceManager.GetString("TimerRecord", resourceCulture);
            }
        }
    }
}
