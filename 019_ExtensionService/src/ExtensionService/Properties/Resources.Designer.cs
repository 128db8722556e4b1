namespace ExtensionService.Properties {
    using System;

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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ExtensionService.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string Ext_GuidRepeat {
            get {
                return ResourceManager.GetString("Ext_GuidRepeat", resourceCulture);
            }
        }

        internal static string Ext_Low {
            get {
                return ResourceManager.GetString("Ext_Low", resourceCulture);
            }
        }

        internal static string Ext_Num {
            get {
                return ResourceManager.GetString("Ext_Num", resourceCulture);
            }
        }

        internal static string Ext_Same {
            get {
                return ResourceManager.GetString("Ext_Same", resourceCulture);
            }
        }

        internal static string Ext_ex10 {
            get {
                return ResourceManager.GetString("Ext_ex10", resourceCulture);
            }
        }

        internal static string Ext_ex11 {
            get {
                return ResourceManager.GetString("Ext_ex11", resourceCulture);
            }
        }

        internal static string Ext_ex12 {
            get {
                return ResourceManager.GetString("Ext_ex12", resourceCulture);
            }
        }

        internal static string Ext_ex13 {
            get {
                return ResourceManager.GetString("Ext_ex13", resourceCulture);
            }
        }

        internal static string Ext_ex14 {
            get {
                return ResourceManager.GetString("Ext_ex14", resourceCulture);
            }
        }

        internal static string Ext_ex15 {
            get {
                return ResourceManager.GetString("Ext_ex15", resourceCulture);
            }
        }

        internal static string Ext_ex16 {
            get {
                return ResourceManager.GetString("Ext_ex16", resourceCulture);
            }
        }

        internal static string Ext_ex17 {
            get {
                return ResourceManager.GetString("Ext_ex17", resourceCulture);
            }
        }

        internal static string Ext_ex18 {
            get {
                return ResourceManager.GetString("Ext_ex18", resourceCulture);
            }
        }

        internal static string Ext_ex19 {
            get {
                return ResourceManager.GetString("Ext_ex19", resourceCulture);
            }
        }

        internal static string Ext_ex2 {
            get {
                return ResourceManager.GetString("Ext_ex2", resourceCulture);
            }
        }

        internal static string Ext_ex20 {
            get {
                return ResourceManager.GetString("Ext_ex20", resourceCulture);
            }
        }

        internal static string Ext_ex21 {
            get {
                return ResourceManager.GetString("Ext_ex21", resourceCulture);
            }
        }

        internal static string Ext_ex22 {
            get {
                return ResourceManager.GetString("Ext_ex22", resourceCulture);
            }
        }

        internal static string Ext_ex3 {
            get {
                return ResourceManager.GetString("Ext_ex3", resourceCulture);
            }
        }

        internal static string Ext_ex4 {
            get {
                return ResourceManager.GetString("Ext_ex4", resourceCulture);
            }
        }

        internal static string Ext_ex5 {
            get {
                return ResourceManager.GetString("Ext_ex5", resourceCulture);
            }
        }

        internal static string Ext_ex6 {
            get {
                return ResourceManager.GetString("Ext_ex6", resourceCulture);
            }
        }

        internal static string Ext_ex7 {
            get {
                return ResourceManager.GetString("Ext_ex7", resourceCulture);
            }
        }

        internal static string Ext_ex8 {
            get {
                return ResourceManager.GetString("Ext_ex8", resourceCulture);
            }
        }

        internal static string Ext_ex9 {
            get {
                return ResourceManager.GetString("Ext_ex9", resourceCulture);
            }
        }

        internal static string Ini_ex1 {
            get {
                return ResourceManager.GetString("Ini_ex1", resourceCulture);
            }
        }

        internal static string Ini_ex2 {
            get {
                return ResourceManager.GetString("Ini_ex2", resourceCulture);
            }
        }

        internal static string Ini_ex3 {
            get {
                return ResourceManager.GetString("Ini_ex3", resourceCulture);
            }
        }

        internal static string Ini_ex4 {
            get {
                return ResourceManager.GetString("Ini_ex4", resourceCulture);
            }
        }

        internal static string Ini_ex5 {
            get {
                return ResourceManager.GetString("Ini_ex5", resourceCulture);
            }
        }

        internal static string Main_InstallExt_Ask {
            get {
                return ResourceManager.GetString("Main_InstallExt_Ask", resourceCulture);
            }
        }

        internal static string Main_InstallExt_Prepare {
            get {
                return ResourceManager.GetString("Main_InstallExt_Prepare", resourceCulture);
            }
        }

        internal static string Main_Top_Range_NameAsc {
            get {
                return ResourceManager.GetString("Main_Top_Range_NameAsc", resourceCulture);
            }
        }

        internal static string Main_Top_Range_NameDesc {
            get {
                return ResourceManager.GetString("Main_Top_Range_NameDesc", resourceCulture);
            }
        }

        internal static string Main_UnInstallExt_Ask {
            get {
                return ResourceManager.GetString("Main_UnInstallExt_Ask", resourceCulture);
            }
        }

        internal static string Main_UnInstallExt_Prepare {
            get {
                return ResourceManager.GetString("Main_UnInstallExt_Prepare", resourceCulture);
            }
        }

        internal static string Main_UpdateExt_Ask {
            get {
                return ResourceManager.GetString("Main_UpdateExt_Ask", resourceCulture);
            }
        }

        internal static string Main_UpdateExt_Prepare {
            get {
                return ResourceManager.GetString("Main_UpdateExt_Prepare", resourceCulture);
            }
        }

        internal static string Progress_Continue_Install {
            get {
                return ResourceManager.GetString("Progress_Continue_Install", resourceCulture);
            }
        }

        internal static string Progress_Install_Failed {
            get {
                return ResourceManager.GetString("Progress_Install_Failed", resourceCulture);
            }
        }

        internal static string Progress_Install_Progressing {
            get {
                return ResourceManager.GetString("Progress_Install_Progressing", resourceCulture);
            }
        }

        internal static string Progress_Install_Success {
            get {
                return ResourceManager.GetString("Progress_Install_Success", resourceCulture);
            }
        }

        internal static string Progress_UnInstall_Failed {
            get {
                return ResourceManager.GetString("Progress_UnInstall_Failed", resourceCulture);
            }
        }

        internal static string Progress_UnInstall_Progressing {
            get {
                return ResourceManager.GetString("Progress_UnInstall_Progressing", resourceCulture);
            }
        }

        internal static string Progress_UnInstall_Success {
            get {
                return ResourceManager.GetString("Progress_UnInstall_Success", resourceCulture);
            }
        }

        internal static string Progress_Update_Failed {
            get {
                return ResourceManager.GetString("Progress_Update_Failed", resourceCulture);
            }
        }

        internal static string Progress_Update_Progressing {
            get {
                return ResourceManager.GetString("Progress_Update_Progressing", resourceCulture);
            }
        }

        internal static string Progress_Update_Success {
            get {
                return ResourceManager.GetString("Progress_Update_Success", resourceCulture);
            }
        }

        internal static string SelectScanPackagePath {
            get {
                return ResourceManager.GetString("SelectScanPackagePath", resourceCulture);
            }
        }

        internal static string XMLExt_ex1 {
            get {
                return ResourceManager.GetString("XMLExt_ex1", resourceCulture);
            }
        }

        internal static string XMLExt_ex2 {
            get {
                return ResourceManager.GetString("XMLExt_ex2", resourceCulture);
            }
        }

        internal static string XMLExt_ex3 {
            get {
                return ResourceManager.GetString("XMLExt_ex3", resourceCulture);
            }
        }

        internal static string XMLExt_ex4 {
            get {
                return ResourceManager.GetString("XMLExt_ex4", resourceCulture);
            }
        }

        internal static string XMLExt_ex5 {
            get {
                return ResourceManager.GetString("XMLExt_ex5", resourceCulture);
            }
        }

        internal static string XMLExt_ex6 {
            get {
                return ResourceManager.GetString("XMLExt_ex6", resourceCulture);
            }
        }

        internal static string XMLExt_ex7 {
            get {
                return ResourceManager.GetString("XMLExt_ex7", resourceCulture);
            }
        }

        internal static string XMLExt_ex8 {
            get {
                return ResourceManager.GetString("XMLExt_ex8", resourceCulture);
            }
        }

        internal static string XMLExt_ex9 {
            get {
                return ResourceManager.GetString("XMLExt_ex9", resourceCulture);
            }
        }
    }
}
