namespace GARDERA.DRALAVIA.WaveRecord.Properties {
    /// <summary>
    ///   Provides strongly-typed resources for binding purposes.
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
                    System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GARDERA.DRALAVIA.WaveRecord.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   查找类似 浏览 的本地化字符串。
        /// </summary>
        public static string Browsring {
            get {
                return ResourceManager.GetString("Browsring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 取消 的本地化字符串。
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 导出 的本地化字符串。
        /// </summary>
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似  《{0}》 导出失败,原因{1} 的本地化字符串。
        /// </summary>
        public static string Export_Error {
            get {
                return ResourceManager.GetString("Export_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 正在导出 的本地化字符串。
        /// </summary>
        public static string Export_Exporting {
            get {
                return ResourceManager.GetString("Export_Exporting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 正在读取 的本地化字符串。
        /// </summary>
        public static string Export_Reading {
            get {
                return ResourceManager.GetString("Export_Reading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 录波文件信息导出 的本地化字符串。
        /// </summary>
        public static string ExportRecord {
            get {
                return ResourceManager.GetString("ExportRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 yyyy/MM/dd  HH:mm:ss 的本地化字符串。
        /// </summary>
        public static string Format_DateTime {
            get {
                return ResourceManager.GetString("Format_DateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 yyyy/MM/dd  HH:mm:ss.fff 的本地化字符串。
        /// </summary>
        public static string Format_DateTimeWithMs {
            get {
                return ResourceManager.GetString("Format_DateTimeWithMs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 CET继电保护 的本地化字符串。
        /// </summary>
        public static string Generate_ExcelTitle {
            get {
                return ResourceManager.GetString("Generate_ExcelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 数据无效。 的本地化字符串。
        /// </summary>
        public static string InvalidData {
            get {
                return ResourceManager.GetString("InvalidData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 定周波 的本地化字符串。
        /// </summary>
        public static string Inverval_Period {
            get {
                return ResourceManager.GetString("Inverval_Period", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 《{0}》 已取消! 的本地化字符串。
        /// </summary>
        public static string Log_Cancel {
            get {
                return ResourceManager.GetString("Log_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 导出失败 的本地化字符串。
        /// </summary>
        public static string Log_Failed {
            get {
                return ResourceManager.GetString("Log_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 导出成功 的本地化字符串。
        /// </summary>
        public static string Log_Success {
            get {
                return ResourceManager.GetString("Log_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 检查到的CFG 数据文件中的数据个数与实际数据个数不符，请确认文件是否完整 的本地化字符串。
        /// </summary>
        public static string Prompt_DataCountError {
            get {
                return ResourceManager.GetString("Prompt_DataCountError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 文件已存在，需要替换吗？ 的本地化字符串。
        /// </summary>
        public static string Prompt_FileExit {
            get {
                return ResourceManager.GetString("Prompt_FileExit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 提示 的本地化字符串。
        /// </summary>
        public static string Prompt_Info {
            get {
                return ResourceManager.GetString("Prompt_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 正在读取…… 的本地化字符串。
        /// </summary>
        public static string Prompt_Reading {
            get {
                return ResourceManager.GetString("Prompt_Reading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 警告 的本地化字符串。
        /// </summary>
        public static string Prompt_Warn {
            get {
                return ResourceManager.GetString("Prompt_Warn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 录波文件个数 
        ///: 的本地化字符串。
        /// </summary>
        public static string Record_Count {
            get {
                return ResourceManager.GetString("Record_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 描述 的本地化字符串。
        /// </summary>
        public static string Record_Description {
            get {
                return ResourceManager.GetString("Record_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 文件序号。 的本地化字符串。
        /// </summary>
        public static string Record_Index {
            get {
                return ResourceManager.GetString("Record_Index", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 名称 的本地化字符串。
        /// </summary>
        public static string Record_Name {
            get {
                return ResourceManager.GetString("Record_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 时间 的本地化字符串。
        /// </summary>
        public static string Record_Time {
            get {
                return ResourceManager.GetString("Record_Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 刷新 的本地化字符串。
        /// </summary>
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 保存 的本地化字符串。
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 保存到 的本地化字符串。
        /// </summary>
        public static string SavePath {
            get {
                return ResourceManager.GetString("SavePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 扫描 的本地化字符串。
        /// </summary>
        public static string Scan {
            get {
                return ResourceManager.GetString("Scan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 定时间 的本地化字符串。
        /// </summary>
        public static string String5 {
            get {
                return ResourceManager.GetString("String5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 定启动范围 的本地化字符串。
        /// </summary>
        public static string Timing_Range {
            get {
                return ResourceManager.GetString("Timing_Range", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 定启动群 的本地化字符串。
        /// </summary>
        public static string Timing_Record_Group_Num {
            get {
                return ResourceManager.GetString("Timing_Record_Group_Num", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 录波文件信息 的本地化字符串。
        /// </summary>
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 正在编辑的数据尚未保存，是否需要将其保存？ 的本地化字符串。
        /// </summary>
        public static string WaveMessage {
            get {
                return ResourceManager.GetString("WaveMessage", resourceCulture);
            }
        }
    }
}
