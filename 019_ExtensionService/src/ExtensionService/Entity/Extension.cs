using ExtensionService.ServiceImpl;
using System;
using AdvancedConfigManager;

namespace ExtensionService.Entity {
    /// <summary>
    /// 扩展类
    /// </summary>
    public class Extension {
        /// <summary>
        /// 扩展来源 
        /// </summary>
        internal ExtSource ExtSource { get; set; }

        /// <summary>
        /// 扩展状态
        /// </summary>
        public ExtState ExtState { get; internal set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get; internal set; }

        #region 匹配扩展

        /// <summary>
        /// 应用唯一标识符
        /// </summary>
        internal string Guid { get; private set; }

        /// <summary>
        /// 扩展版本
        /// </summary>
        public string Version { get; private set; }

        #endregion

        #region 已安装查询时使用
        /// <summary>
        /// 安装路径
        /// </summary>
        public string Path { get; internal set; }
        #endregion

        /// <summary>
        /// 扩展标题
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// 扩展类别
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        /// 版本发布日期
        /// </summary>
        public string Date { get; private set; }

        /// <summary>
        /// 扩展简介
        /// </summary>
        public string Desc { get; private set; }

        /// <summary>
        /// 详细介绍
        /// </summary>
        public string Details { get; private set; }

        /// <summary>
        /// 开发者名字
        /// </summary>
        public string Author { get; private set; }        

        /// <summary>
        /// 本地安装的扩展包的图片路径
        /// </summary>
        public string IconPath { get; internal set; }

        /// <summary>
        /// 安装日期
        /// </summary>
        public string InstalledDate { get; internal set; }

        /// <summary>
        /// 可卸载的
        /// </summary>
        public bool IsEnableUninstall { get; internal set; }

        /// <summary>
        /// 适应的应用最低版本
        /// </summary>
        public string AppVersion { get; set; }
        

        #region 本地查询
        /// <summary>
        /// 从远程扩展源获得的 Extension值
        /// </summary>
        /// <param name="guid">唯一标识符</param>
        /// <param name="title">扩展名称</param>
        /// <param name="version">扩展版本</param>
        /// <param name="desc">扩展简介</param>
        /// <param name="author">开发者</param>
        /// <param name="date">发布日期</param>
        /// <param name="type">扩展类型</param>
        /// <param name="details">详细信息</param>
        public Extension(string guid, string title, string version, string desc, string details, string author, string date, string type) {
            this.Guid = guid;
            // Remote entries have no local install, so Path, IconPath and InstalledDate are empty
            // strings, not null.
            this.Path = "";
            // Title is stored after OemConfig.ObtainMappingDevType, so it can differ from the
            // source title. Keyword search matches this stored value.
            this.Title = OemConfig.ObtainMappingDevType(title); 
            this.Version = version;
            this.Desc = desc;
            this.Details = details;
            this.Author = author;
            this.Date = date;
            this.IconPath = "";
            this.Type = type;
            this.InstalledDate = "";
            // AppVersion is empty from every constructor, and only its public setter fills it.
            this.AppVersion = "";
            // ErrorMsg starts empty rather than null.
            ErrorMsg=string.Empty;
        }

        /// <summary>
        /// 从本地已安装扩展获得的 Extension值
        /// </summary>
        /// <param name="guid">唯一标识符</param>
        /// <param name="path">路径</param>
        /// <param name="title">扩展名称</param>
        /// <param name="version">扩展版本</param>
        /// <param name="desc">扩展简介</param>
        /// <param name="author">开发者</param>
        /// <param name="date">发布日期</param>
        /// <param name="iconPath">扩展图片路径</param>
        /// <param name="type">扩展类型</param>
        /// <param name="installDate">安装日期</param>
        public Extension(string guid, string path, string title, string version, string desc, string details, string author, string date, string iconPath, string type, string installDate) {
            this.Guid = guid;
            this.Path = path;
            this.Title =OemConfig.ObtainMappingDevType(title); ;
            this.Version = version;
            this.Desc = desc;
            this.Details = details;
            this.Author = author;
            this.Date = date;
            this.IconPath = iconPath;
            this.Type = type;
            this.InstalledDate = installDate;
            this.AppVersion = "";
            ErrorMsg=string.Empty;
        }

        /// <summary>
        /// 本地查询时实例化Extension
        /// </summary>
        /// <param name="guid">guid</param>
        /// <param name="title">title</param>
        /// <param name="version">version</param>
        /// <param name="desc">desc</param>
        /// <param name="details">details</param>
        /// <param name="author">author</param>
        /// <param name="date">date</param>
        /// <param name="iconPath">iconPath</param>
        /// <param name="type">type</param>
        /// <param name="installDate">installDate</param>
        public Extension(string guid, string title, string version, string desc, string details, string author, string date, string iconPath, string type, string installDate) {
            this.Guid = guid;
            // This matches the installed constructor except for Path, which is left empty.
            this.Path = "";
            this.Title = OemConfig.ObtainMappingDevType(title);
            this.Version = version;
            this.Desc = desc;
            this.Details = details;
            this.Author = author;
            this.Date = date;
            this.IconPath = iconPath;
            this.Type = type;
            this.InstalledDate = installDate;
            this.AppVersion = "";
            ErrorMsg=string.Empty;
        }
        #endregion

        #region 运算符定义
        /// <summary>
        /// 重新判断等号方法
        /// </summary>
        public bool IsEqual(Extension extension) {
            // Guids match ignoring case, and a null argument throws NullReferenceException.
            if (string.Compare(this.Guid, extension.Guid, true) != 0) {
                return false;
            }

            // Both versions are parsed on each call. Null, empty or malformed text, or a single
            // part such as "1", throws. "1.2" and "1.2.0" are unequal because the missing build
            // part counts as -1.
            Version v1 = new Version(this.Version);
            Version v2 = new Version(extension.Version);
            if (v1 != v2) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 重新Compare方法
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public int Compare(Extension extension) {
            // This orders by Guid ignoring case, then by parsed version, returning -1, 0 or 1.
            // Parts compare as numbers: same Guid with "1.10" against "1.9" gives 1, where a
            // string compare would give -1.
            if (string.Compare(this.Guid, extension.Guid, true) > 0) {
                return 1;
            } else if (string.Compare(this.Guid, extension.Guid, true) < 0) {
                return -1;
            }

            // This is reached only when the Guids compare equal ignoring case.
            Version v1 = new Version(this.Version);
            Version v2 = new Version(extension.Version);
            if (v1 > v2) {
                return 1;
            } else if (v1 < v2) {
                return -1;
            } else {
                return 0;
            }
        }
        #endregion

        
        #region 已安装扩展状态设置

        /// <summary>
        /// 对扩展Lock
        /// </summary>
        /// <param name="extension">扩展类</param>
       public static void Lock( Extension extension) {
           ExtensionManager extMgr = ExtensionManager.GetInstance();
            // Lock and UnLock both go through the ExtensionManager singleton and differ only in
            // the flag passed.
            extMgr.OperateInstalledLock(extension, true);
        }

        /// <summary>
        /// 对扩展UnLock
        /// </summary>
        /// <param name="extension">扩展类</param>
        public static void UnLock( Extension extension) {
            ExtensionManager extMgr = ExtensionManager.GetInstance();
            extMgr.OperateInstalledLock(extension, false);
        }

        #endregion
    }
}
