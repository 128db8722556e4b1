/*
 * Parses a remote catalog XML file into RemoteExtension objects. Only 'file' entries whose appName
 * attribute passes OemConfig.AppNameMatches for the given application name are kept. Each kept
 * entry carries its download name and MD5 for the later download check, and its descriptive fields
 * in BaseInfo.
 */
namespace ExtensionService.Util
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Xml.Linq;

    using ExtensionService.Entity;
    using ExtensionService.ExtensionsException;
    using ExtensionService.Objects;
    using System.IO;
    using AdvancedConfigManager;

    public class RemoteConfigDAO
    {
        /// <summary>
        /// Handles errors like the local loader: code 6 for a missing file and code 0 for a parse
        /// failure. Entries for other applications are skipped silently, so the result may be
        /// empty.
        /// </summary>
        public static List<RemoteExtension> LoadAndParseFile(string configFilePath, string appName, Version appVersion)
        {
            XDocument xmldoc = null;
            if (!File.Exists(configFilePath))
            {
                throw new XMLFileException(6, configFilePath + "：" + StrRes.XMLErrMsg[6]);
            }
            try
            {
                xmldoc = XDocument.Load(configFilePath);
            }
            catch (Exception e)
            {
                throw new XMLFileException(0, configFilePath + "：" + StrRes.XMLErrMsg[0] + ":" + e.Message);
            }
            if (xmldoc == null)
            {
                throw new XMLFileException(0, configFilePath + "：" + StrRes.XMLErrMsg[0]);
            }
            XElement xeRoot = xmldoc.Root;
            List<RemoteExtension> extensionList = new List<RemoteExtension>();
            // Load extensions information
            LoadDataSets(extensionList, xeRoot, appName, appVersion);
            return extensionList;
        }

        private static void LoadDataSets(List<RemoteExtension> extensionList, XElement xeRoot, string appName, Version appVersion)
        {
            IEnumerable<XElement> XEfiles = from e in xeRoot.Elements() where e.Name == "file" select e;
            if (XEfiles.Count() > 0)
            {
                foreach (XElement xef in XEfiles)
                {
                    XElement xe = xef;
                    string strAppName = XMLHelper.GetAttrValue(xe, "appName");
                    // Filtering happens before any other attribute is read, so entries for other
                    // applications never reach GetSize and cannot cause its exception.
                    if (! OemConfig.AppNameMatches(appName, strAppName) )
                    {
                        continue;
                    }
                    string strAppVersion = XMLHelper.GetAttrValue(xe, "appVer");
                    string strID = XMLHelper.GetAttrValue(xe, "guid");
                    string strName = XMLHelper.GetAttrValue(xe, "extensionName");
                    string strTitle = XMLHelper.GetAttrValue(xe, "title");
                    string strVersion = XMLHelper.GetAttrValue(xe, "version");
                    string strAuthor = XMLHelper.GetAttrValue(xe, "author");
                    string strDate = XMLHelper.GetAttrValue(xe, "date");
                    string strType = XMLHelper.GetAttrValue(xe, "type");
                    // Throws from inside the loop when the size is invalid, so one bad entry
                    // aborts the whole load and no partial list is returned.
                    int size = GetSize(xe);
                    string md5 = XMLHelper.GetAttrValue(xe, "md5");
                    string desc = XMLHelper.GetSubNodeValue(xe, "desc");
                    // Descriptions longer than 80 characters are cut to their first 80 and end
                    // with "...". For example, a 100-character text becomes 83 characters. The
                    // details text is never shortened.
                    if (desc.Length > 80) 
                    {
                        desc = desc.Substring(0,80) + "...";
                    }
                    string details = XMLHelper.GetSubNodeValue(xe, "details");
                    RemoteExtension rtExt = new RemoteExtension(strName, size, md5);
                    // Unlike local entries, no iconPath or installDate attribute is read here. The
                    // appVer attribute is stored in AppVersion as unparsed text.
                    rtExt.BaseInfo = new Extension(strID, strTitle, strVersion, desc, details, strAuthor, strDate, strType);
                    rtExt.BaseInfo.AppVersion = strAppVersion;
                    extensionList.Add(rtExt);
                }
            }
        }

        /// <summary>
        /// Returns the size attribute as an int, for example "1024" gives 1024. A value
        /// int.TryParse rejects, such as "12kb" or one beyond the int range, throws
        /// XMLFileException code 4. The message names the entry by the value of its first
        /// attribute.
        /// </summary>
        private static int GetSize(XElement xele)
        {
            string size = XMLHelper.GetAttrValue(xele, "size");
            int nSize; 
            if (int.TryParse(size, out nSize))
            {
                return nSize;
            }
            throw new XMLFileException(4, xele.FirstAttribute.Value + "- size ：" + StrRes.XMLErrMsg[4]);
        }
    }
}
