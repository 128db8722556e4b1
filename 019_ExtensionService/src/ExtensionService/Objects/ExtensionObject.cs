/*
 * Takes one extension package from its archive to an installed folder, in this order: UnZip
 * extracts into a folder under the shared TmpDirectory after rejecting entries that would land
 * outside it; Validate reads PackInfo.ini into BaseInfo and picks the single top-level folder and
 * an icon; Install copies that folder into the shared DestInstallPath under a name that does not
 * clash; Uninstall deletes it. UnzipPath, DirName and BaseInfo carry state between these steps.
 * DestInstallPath and TmpDirectory are static and shared by every instance, so they must be set
 * before the first call. Install does nothing while LockCount is above zero.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using ExtensionMangerExtensions;
using ExtensionService.Entity;
using ExtensionService.Util;
using ExtensionService.ExtensionsException;
using AdvancedConfigManager;

namespace ExtensionService.Objects
{
    /// <summary>
    /// 外部模块的抽象类
    /// </summary>
    public class ExtensionObject
    {
        /// <summary>
        /// 外部模块安装并解压后的路径
        /// </summary>
        public static string DestInstallPath { protected get; set; }
        /// <summary>
        /// 临时文件存放路径
        /// </summary>
        public static string TmpDirectory { protected get; set; }  
        /// <summary>
        /// 原始压缩文件的全路径
        /// </summary>
        public string OrignalPath { get; set; }
        /// <summary>
        /// 外部模块的基本信息
        /// </summary>
        public Extension BaseInfo { get; set; }
        /// <summary>
        /// 真正安装目录的路径（压缩包中里包括该目录）
        /// </summary>
        public string DirName { get; set; }
        /// <summary>
        /// 外部模块安装并解压后的全路径
        /// </summary>
        public string UnzipPath { get; private set; }
        /// <summary>
        /// 共享计数，当计数大于0时表示数据文件正在使用，不能卸载
        /// </summary>
        public int LockCount { internal get; set; }
        /// <summary>
        /// 构造外部模块的实体
        /// </summary>
        public ExtensionObject()
	    {
            
	    }
        /// <summary>
        /// 验证压缩文件的数字签名是否正确
        /// </summary>
        /// <returns>如果返回值为true则表示文件符合要求并且没有被破坏过，如果为null表示证书过期</returns>
        public bool? VerifySignature()
        {
			// Any exception thrown while checking is reported as false, so a caller cannot tell a
			// broken file from an unreadable one.
			try
			{
				return SignatureHelper.VerifyFile(OrignalPath);
			}
			catch
			{
				return false;
			}
			
			
        }
        /// <summary>
        /// 解压压缩包
        /// </summary>
        public void UnZip()
        {
            try                     //ioexception\zipexception
            {
                string dirName = System.IO.Path.GetFileNameWithoutExtension(OrignalPath);
                // The folder is named after the archive without its extension, e.g.
                // "C:\pkgs\Cam.zip" gives TmpDirectory + "//Cam".
                UnzipPath = TmpDirectory + "//" + dirName;
                using (var zipFile = Ionic.Zip.ZipFile.Read(OrignalPath, new Ionic.Zip.ReadOptions() { Encoding = Encoding.Default }))
                {
                    // Every entry is checked before anything is extracted, so one bad entry leaves
                    // no partial extraction.
                    foreach (Ionic.Zip.ZipEntry entry in zipFile.Entries)
                    {
                        if (!IsEntryInsideDirectory(UnzipPath, entry.FileName))
                        {
                            throw new IOException("Zip entry is outside the extraction directory.");
                        }
                    }
                    zipFile.ExtractAll(UnzipPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    zipFile.Save();
                }
            }
            catch (Exception)
            {
                // Every failure, including the path check above, is replaced by this exception
                // with an empty message, so the original cause is lost.
                throw new ExtensionException(ExceptionType.kUnzipExtensionFail, "");
            }
        }
        /// <summary>
        /// Decides whether an entry name, once resolved against baseDir, stays inside it. For
        /// example, with root "C:\tmp\Cam\", the entry "../x.dll" resolves to "C:\tmp\x.dll" and
        /// gives false.
        /// </summary>
        private static bool IsEntryInsideDirectory(string baseDir, string entryName)
        {
            // The trailing separator is added so that a sibling such as "C:\tmp\CamOld" does not
            // pass as being inside "C:\tmp\Cam".
            string root = System.IO.Path.GetFullPath(baseDir).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, entryName));
            // The comparison ignores case.
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 验证压缩包包含元素的合法性
        /// </summary>
        /// <returns>外部模块解压后的元素符合要求则返回true</returns>
        public bool Validate()
        {
            // 是否包含PackInfo.ini
            string path=UnzipPath + @"//PackInfo.ini";
            // Depends on UnZip having set UnzipPath first.
            if (!File.Exists(path))
            {
                return false;
            }
            // On success this also replaces BaseInfo, which the icon step below and Install rely
            // on.
            if (!ParseExtensionInfo(path))
            {
                return false;
            }
            // 是否有且只有一个文件夹
            DirectoryInfo d = new DirectoryInfo(UnzipPath);
            IEnumerable<DirectoryInfo> directories = d.GetDirectories();
            // Exactly one top-level folder is required, because Install copies only that folder.
            if (directories.Count() != 1)            return false;  
            // 找到图片保存下来
            string[] fileInfo=Directory.GetFiles(UnzipPath,"*.png");
            // Only .png files at the top level are searched, and the first one returned becomes
            // the icon.
            if (fileInfo.Count() != 0)
            {
                BaseInfo.IconPath = fileInfo[0];
            }
            // DirName is set only when every check has passed.
            DirName = directories.ElementAt(0).Name;
            return true;

        }
        /// <summary>
        /// 过滤外部模块
        /// </summary>
        /// <param name="iniFile">ini文件绝对路径</param>
        /// <param name="appName">当前主软件的名字</param>
        /// <param name="appVersion">当前主软件的版本号</param>
        /// <returns>满足过滤条件为true</returns>
        public bool FilterExtension(string iniFile, string appName, Version appVersion)
        {
            string name = IniFile.ReadIniData("PackInfo", "appName", string.Empty, iniFile);
            string ver = IniFile.ReadIniData("PackInfo", "appVer", string.Empty, iniFile);

            // appVer only has to be non-empty here; only the name is compared with the host
            // application's name.
            if (name == string.Empty ||
                ver == string.Empty ||
                !OemConfig.AppNameMatches(appName, name)
                )
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 解析ini中外部模块的基本信息
        /// </summary>
        /// <param name="iniFile">ini文件绝对路径</param>
        /// <returns>外部模块的基本信息</returns>
        public bool ParseExtensionInfo(string iniFile)
        {
            // appVer is the only key that may be empty; each of the other eight is required below.
            string guid = IniFile.ReadIniData("PackInfo", "guid", string.Empty, iniFile);
            string appVer = IniFile.ReadIniData("PackInfo", "appVer", string.Empty, iniFile);
            string title = IniFile.ReadIniData("PackInfo", "title", string.Empty, iniFile);
            string version = IniFile.ReadIniData("PackInfo", "version", string.Empty, iniFile);
            string desc = IniFile.ReadIniData("PackInfo", "desc", string.Empty, iniFile);
            // A long description is cut to 80 characters and "..." is added, so a 100-character
            // desc becomes 83 characters.
            if (desc.Length > 80)
            {
                desc = desc.Substring(0, 80) + @"...";
            }
            string details = IniFile.ReadIniData("PackInfo", "details", string.Empty, iniFile); ;
            string author = IniFile.ReadIniData("PackInfo", "author", string.Empty, iniFile);
            string date = IniFile.ReadIniData("PackInfo", "date", string.Empty, iniFile);
            string type = IniFile.ReadIniData("PackInfo", "type", string.Empty, iniFile);
            if (guid == string.Empty ||
                title == string.Empty ||
                version == string.Empty ||
                desc == string.Empty ||
                details == string.Empty ||
                author == string.Empty ||
                date == string.Empty ||
                type == string.Empty)
            {
                return false;
            }
            // BaseInfo is replaced only when every required key is present, so on failure the
            // previous value is kept.
            BaseInfo = new Extension(guid, title, version, desc, details, author, date, type);
            BaseInfo.AppVersion = appVer;        
            return true;
        }
        /// <summary>
        /// 安装外部模块
        /// </summary>
        /// <returns>安装成功返回true</returns>
        public bool Install()
        {
            // A positive LockCount means the data files are in use, so installation is refused
            // without copying anything.
            if (LockCount > 0)
            {
                return false;
            }
            string newDirName=CreateNewInstallName();
            // This is the single folder that Validate found, so Validate must run before Install.
            string tmpDir = System.IO.Path.Combine(UnzipPath, DirName);
            FileSystemHelper.DirectoryCopy(tmpDir, DestInstallPath, false, newDirName);
            // After the copy, BaseInfo.Path and DirName refer to the installed folder rather than
            // the extracted one; Uninstall deletes BaseInfo.Path.
            BaseInfo.Path = System.IO.Path.Combine(DestInstallPath, newDirName);
            DirName = newDirName;
            
            // The install date is stored as text, e.g. "2024-03-05" style, year-month-day.
            BaseInfo.InstalledDate = DateTime.Now.ToString("yyyy-MM-dd");
            return true;
        }
        /// <summary>
        /// 创建新的目录的名称
        /// </summary>
        /// <returns>安装的新的目录的名称</returns>
        private string CreateNewInstallName()
        {
            // Builds a unique folder name by adding a counter: if "Cam_usb" exists, it tries
            // "Cam_usb_1", then "Cam_usb_2", until a name is free.
            int i = 1;
            string dirName = CombineDevNameAndProtocol();
            string destPath = DestInstallPath + @"//" + dirName;
            while (true)
            {
                if (Directory.Exists(destPath))
                {
                    // The base name is rebuilt on each try, so when the ini has no title a fresh
                    // GUID is generated each time.
                    dirName = CombineDevNameAndProtocol();
                    dirName += "_";
                    dirName += i;
                    i++;
                    destPath = DestInstallPath + @"//" + dirName;
                }
                else
                {
                    break;
                }
            }
            return dirName;
        }
		/// <summary>
		/// 卸载外部模块
		/// </summary>
		public void Uninstall()
		{
			try
			{			
				// Depends on Install having set BaseInfo.Path; any failure becomes kUninstallFail.
				FileSystemHelper.DirectoryDelete(BaseInfo.Path);			
			}
			catch (Exception)
			{
                throw new ExtensionException(ExceptionType.kUninstallFail, "");
			} 
		}
        /// <summary>
        /// 合并设备名称与协议类型
        /// </summary>
        /// <returns>合并后的字符串</returns>
        private string CombineDevNameAndProtocol()
        {
           return ReadDevNameVersionFromIni(UnzipPath);
        }
        /// <summary>
        /// 解析合并后的ini文件
        /// </summary>
        /// <param name="path">ini文件的绝对路径</param>
        /// <returns></returns>
	    private string ReadDevNameVersionFromIni(string path)
	    {
            // Reads the PackInfo.ini in the extracted folder, not in the installed one.
            path = System.IO.Path.Combine(path, "PackInfo.ini");
            string devName = IniFile.ReadIniData("PackInfo", "title", string.Empty, path);
            string devType = IniFile.ReadIniData("PackInfo", "type", string.Empty, path);
            string cc;
            // With no title, a bare GUID is used; with a title but no type, title plus "_" plus a
            // GUID; with both, e.g. "Cam" and "usb" give "Cam_usb".
            if (string.IsNullOrEmpty(devName))
            {
                cc = Guid.NewGuid().ToString();
            }
            else if(string.IsNullOrEmpty(devType))
            {
                cc = devName + "_" + Guid.NewGuid();
            }
		    else
		    {
                cc = devName + "_" + devType;
		    }

		    return cc;
	    }
    }
}
