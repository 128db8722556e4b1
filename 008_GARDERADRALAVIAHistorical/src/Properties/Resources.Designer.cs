namespace GARDERA.DRALAVIA.Historical.Properties
{
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GARDERA.DRALAVIA.Historical.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   查找类似 事件 的本地化字符串。
        /// </summary>
        public static string Event
        {
            get
            {
                return ResourceManager.GetString("Event", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 导出 的本地化字符串。
        /// </summary>
        public static string Export
        {
            get
            {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 Excel 文件(*.{0})|*.{0} 的本地化字符串。
        /// </summary>
        public static string Export_SelectFilter
        {
            get
            {
                return ResourceManager.GetString("Export_SelectFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 选择导出位置 的本地化字符串。
        /// </summary>
        public static string Export_SelectPath
        {
            get
            {
                return ResourceManager.GetString("Export_SelectPath", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 读取{0} {1}条... 的本地化字符串。
        /// </summary>
        public static string FrozenData_Reading
        {
            get
            {
                return ResourceManager.GetString("FrozenData_Reading", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 ****** 的本地化字符串。
        /// </summary>
        public static string InvalidData
        {
            get
            {
                return ResourceManager.GetString("InvalidData", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 导出{0}-{1}的历史数据表 的本地化字符串。
        /// </summary>
        public static string Log_ExportHistory
        {
            get
            {
                return ResourceManager.GetString("Log_ExportHistory", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 导出{0}-{1}的历史数据表操作取消 的本地化字符串。
        /// </summary>
        public static string Log_ExportHistory_Cancel
        {
            get
            {
                return ResourceManager.GetString("Log_ExportHistory_Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 导出{0}-{1}的历史数据表失败，原因：{2} 的本地化字符串。
        /// </summary>
        public static string Log_ExportHistory_Failed
        {
            get
            {
                return ResourceManager.GetString("Log_ExportHistory_Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 从{0}读取{1}的历史数据表 的本地化字符串。
        /// </summary>
        public static string Log_ReadFromDevice
        {
            get
            {
                return ResourceManager.GetString("Log_ReadFromDevice", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 从{0}读取{1}的历史数据表操作取消 的本地化字符串。
        /// </summary>
        public static string Log_ReadFromDevice_Cancel
        {
            get
            {
                return ResourceManager.GetString("Log_ReadFromDevice_Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 从{0}读取{1}的历史数据失败。原因：{2} 的本地化字符串。
        /// </summary>
        public static string Log_ReadFromDevice_Failed
        {
            get
            {
                return ResourceManager.GetString("Log_ReadFromDevice_Failed", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 默认 的本地化字符串。
        /// </summary>
        public static string Page_Default
        {
            get
            {
                return ResourceManager.GetString("Page_Default", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 |＜ 的本地化字符串。
        /// </summary>
        public static string Page_First
        {
            get
            {
                return ResourceManager.GetString("Page_First", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 ＞| 的本地化字符串。
        /// </summary>
        public static string Page_Last
        {
            get
            {
                return ResourceManager.GetString("Page_Last", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 ＞ 的本地化字符串。
        /// </summary>
        public static string Page_Next
        {
            get
            {
                return ResourceManager.GetString("Page_Next", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 ＜ 的本地化字符串。
        /// </summary>
        public static string Page_Prev
        {
            get
            {
                return ResourceManager.GetString("Page_Prev", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 {0}/{1} 的本地化字符串。
        /// </summary>
        public static string Page_Total
        {
            get
            {
                return ResourceManager.GetString("Page_Total", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正在创建表格，请稍候... 的本地化字符串。
        /// </summary>
        public static string Prompt_CreatingGrid
        {
            get
            {
                return ResourceManager.GetString("Prompt_CreatingGrid", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 正在导出数据... 的本地化字符串。
        /// </summary>
        public static string Prompt_ExportingData
        {
            get
            {
                return ResourceManager.GetString("Prompt_ExportingData", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 提示 的本地化字符串。
        /// </summary>
        public static string Prompt_Info
        {
            get
            {
                return ResourceManager.GetString("Prompt_Info", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 {0}加载中... 的本地化字符串。
        /// </summary>
        public static string Prompt_Loading
        {
            get
            {
                return ResourceManager.GetString("Prompt_Loading", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 起始时间不能大于截止时间。 的本地化字符串。
        /// </summary>
        public static string Prompt_StartTimeOverEndTime
        {
            get
            {
                return ResourceManager.GetString("Prompt_StartTimeOverEndTime", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 警告 的本地化字符串。
        /// </summary>
        public static string Prompt_Warn
        {
            get
            {
                return ResourceManager.GetString("Prompt_Warn", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 记录 的本地化字符串。
        /// </summary>
        public static string Record
        {
            get
            {
                return ResourceManager.GetString("Record", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 共 的本地化字符串。
        /// </summary>
        public static string RecordCount_1
        {
            get
            {
                return ResourceManager.GetString("RecordCount_1", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 项，范围为 的本地化字符串。
        /// </summary>
        public static string RecordCount_2
        {
            get
            {
                return ResourceManager.GetString("RecordCount_2", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 项。 的本地化字符串。
        /// </summary>
        public static string RecordCount_3
        {
            get
            {
                return ResourceManager.GetString("RecordCount_3", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 手动刷新 的本地化字符串。
        /// </summary>
        public static string Refresh
        {
            get
            {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 读取SOE事件/{0}条... 的本地化字符串。
        /// </summary>
        public static string Soe_Reading
        {
            get
            {
                return ResourceManager.GetString("Soe_Reading", resourceCulture);
            }
        }

        /// <summary>
        ///   查找类似 时间 的本地化字符串。
        /// </summary>
        public static string Time
        {
            get
            {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
    }
}
