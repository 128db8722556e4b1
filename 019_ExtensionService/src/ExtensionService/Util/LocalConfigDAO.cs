/*
 * Keeps the list of locally installed extensions in an XML file. Its root holds one 'file' element
 * per extension, with attributes for the scalar fields and 'desc' and 'details' children, plus an
 * optional defaultImportPath element. LoadAndParseFile and LoadDataSets turn each 'file' element
 * into an ExtensionObject. Appending and deleting never edit the file in place: they parse every
 * entry, build a fresh document, copy over the defaultImportPath element found by SearchElement,
 * and overwrite the file. The default-path methods instead load the existing document and edit it
 * directly.
 */
namespace ExtensionService.Util
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using ExtensionService.Entity;
    using ExtensionService.ExtensionsException;
    using ExtensionService.Objects;

    public class LocalConfigDAO
    {
        /// <summary>
        /// Throws XMLFileException code 6 when the file is missing and code 0 when it cannot be
        /// parsed, with the path placed in front of the message. A readable file with no 'file'
        /// children yields an empty list rather than an error.
        /// </summary>
        public static List<ExtensionObject> LoadAndParseFile(string configFilePath)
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
            List<ExtensionObject> localPreferences = new List<ExtensionObject>();
            // Load local preferences information
            LoadDataSets(localPreferences, xeRoot);
            return localPreferences;
        }

        private static string _defaultImportPathNode = "defaultImportPath";

        /// <summary>
        /// When the file is absent, creates it with a 'files' root holding only the path. Otherwise
        /// sets the existing defaultImportPath element or adds one, leaving the extension entries
        /// untouched. Any load or save failure is rethrown as XMLFileException code 0 with the
        /// inner message appended.
        /// </summary>
        public static void SavePathToConfigFile(string configFilePath,string defaultPath)
        {
            XDocument xmlDoc = null;
            try
            {
                if (!File.Exists(configFilePath))
                {
                    xmlDoc = new XDocument();
                    XElement newRootEle = new XElement("files");
                    XElement newPathEle = new XElement(_defaultImportPathNode);
                    newPathEle.Value = defaultPath;
                    newRootEle.Add(newPathEle);
                    xmlDoc.Add(newRootEle);
                }
                else
                {
                    xmlDoc = XDocument.Load(configFilePath);
                    XElement defaultPathEle = xmlDoc.Root.Element(_defaultImportPathNode);
                    if (defaultPathEle == null)
                    {
                        defaultPathEle = new XElement(_defaultImportPathNode);
                        defaultPathEle.Value = defaultPath;
                        xmlDoc.Root.Add(defaultPathEle);
                    }
                    else
                    {
                        defaultPathEle.Value = defaultPath;
                    }
                }
                xmlDoc.Save(configFilePath);
            }
            catch (Exception e)
            {
                XMLFileException xe = new XMLFileException(0, configFilePath + "：" + StrRes.XMLErrMsg[0] + ":" + e.Message);
                throw xe;
            }
        }

        /// <summary>
        /// Falls back to the user's Personal (Documents) folder when the file or its
        /// defaultImportPath element is missing. Only a file that exists but cannot be loaded or
        /// read raises XMLFileException code 0.
        /// </summary>
        public static string FetchPathFromConfigFile(string configFilePath)
        {
            XDocument xmlDoc = null;
            if (! File.Exists(configFilePath) )
            {
                return CreateDefaultPath();
            }
            try
            {
                xmlDoc = XDocument.Load(configFilePath);
                XElement pathEle = xmlDoc.Root.Element(_defaultImportPathNode);
                if (pathEle == null)
                {
                    return CreateDefaultPath();
                }
                else
                {
                    return pathEle.Value;
                }
            }
            catch (Exception e)
            {
                XMLFileException xe = new XMLFileException(0, configFilePath + "：" + StrRes.XMLErrMsg[0] + ":" + e.Message);
                throw xe;
            }
        }

        private static string CreateDefaultPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Rewrites the whole file: the existing entries come first, parsed through
        /// LoadAndParseFile, and extNew becomes the last 'file' element. No duplicate check is
        /// made, so appending an extension already listed adds a second entry with the same guid.
        /// </summary>
        public static void AppendItemsToLocalXmlFile(string configFilePath, ExtensionObject extNew)
        {
            // Starts from an empty 'files' root. Only the fields that LoadDataSets reads are
            // written back, so any other attribute or child element in the old file, apart from
            // defaultImportPath, is dropped.
            XDocument xmlDoc = new XDocument(new XElement("files"));
            XElement rtEle = xmlDoc.Root;
            XElement xefile;
            if (File.Exists(configFilePath))
            {
                // If the existing file cannot be parsed, this throws before anything is saved, so
                // the unreadable file is left as it is.
                List<ExtensionObject> objList = LoadAndParseFile(configFilePath);
                foreach (ExtensionObject obj in objList)
                {
                    Extension extension = obj.BaseInfo;
                    xefile = new XElement("file",
                        new XAttribute("guid", extension.Guid),
                        new XAttribute("dirName", obj.DirName),
                        new XAttribute("title", extension.Title),
                        new XAttribute("version", extension.Version),
                        new XAttribute("author", extension.Author),
                        new XAttribute("date", extension.Date),
                        new XAttribute("iconPath", extension.IconPath),
                        new XAttribute("type", extension.Type),
                        new XAttribute("installDate", extension.InstalledDate));
                    XElement xeDesc = new XElement("desc", extension.Desc);
                    xefile.Add(xeDesc);
                    XElement xeDetail = new XElement("details", extension.Details);
                    xefile.Add(xeDetail);
                    rtEle.Add(xefile);
                }
            }
            xefile = new XElement("file",
                        new XAttribute("guid", extNew.BaseInfo.Guid),
                        new XAttribute("dirName", extNew.DirName),
                        new XAttribute("title", extNew.BaseInfo.Title),
                        new XAttribute("version", extNew.BaseInfo.Version),
                        new XAttribute("author", extNew.BaseInfo.Author),
                        new XAttribute("date", extNew.BaseInfo.Date),
                        new XAttribute("iconPath", extNew.BaseInfo.IconPath),
                        new XAttribute("type", extNew.BaseInfo.Type),
                        new XAttribute("installDate", extNew.BaseInfo.InstalledDate));
            XElement xeDesc1 = new XElement("desc", extNew.BaseInfo.Desc);
            xefile.Add(xeDesc1);
            XElement xeDetail1 = new XElement("details", extNew.BaseInfo.Details);
            xefile.Add(xeDetail1);
            rtEle.Add(xefile);
            // SearchElement reads the file again before the save, so the path written is the one
            // currently on disk, placed after every 'file' element. The element still belongs to
            // the document that SearchElement loaded, so XContainer.Add copies it rather than
            // moving it.
            XElement defPath = SearchElement(configFilePath);
            if (defPath != null)
            {
                rtEle.Add(defPath);
            }
            // A save failure is reported as XMLFileException code 8; the underlying exception's
            // message is not included.
            bool saveSucceed = true;
            try
            {
                xmlDoc.Save(configFilePath);
            }
            catch (Exception)
            {
                saveSucceed = false;
            }
            if (!saveSucceed)
            {
                throw new XMLFileException(8, StrRes.XMLErrMsg[8]);
            }
        }

        /// <summary>
        /// Keeps each parsed entry for which extDelete.IsEqual returns false, then rewrites the
        /// file. If nothing matches, the file is still rewritten with the same entries. Unlike
        /// appending, a missing file throws from LoadAndParseFile instead of producing a new file.
        /// </summary>
        public static void DeleteItemFromLocalXmlFile(string configFilePath, Extension extDelete)
        {
            XDocument xmlDoc = new XDocument(new XElement("Files"));
            XElement rtEle = xmlDoc.Root;
            List<ExtensionObject> objList = LoadAndParseFile(configFilePath);
            foreach (ExtensionObject obj in objList)
            {
                Extension extension = obj.BaseInfo;
                XElement xefile = new XElement("file",
                    new XAttribute("guid", extension.Guid),
                    new XAttribute("dirName", obj.DirName),
                    new XAttribute("title", extension.Title),
                    new XAttribute("version", extension.Version),
                    new XAttribute("author", extension.Author),
                    new XAttribute("date", extension.Date),
                    new XAttribute("iconPath", extension.IconPath),
                    new XAttribute("type", extension.Type),
                    new XAttribute("installDate", extension.InstalledDate));
                XElement xeDesc = new XElement("desc", extension.Desc);
                xefile.Add(xeDesc);
                XElement xeDetail = new XElement("details", extension.Details);
                xefile.Add(xeDetail);
                if (!extDelete.IsEqual(extension))
                {
                    rtEle.Add(xefile);
                }
            }
            // Carries the default import path over into the rebuilt document, as in the append
            // path.
            XElement defPath = SearchElement(configFilePath);
            if (defPath != null)
            {
                rtEle.Add(defPath);
            }
            bool saveSucceed = true;
            try
            {
                xmlDoc.Save(configFilePath);
            }
            catch (Exception)
            {
                saveSucceed = false;
            }
            if (!saveSucceed)
            {
                throw new XMLFileException(8, StrRes.XMLErrMsg[8]);
            }
        }

        /// <summary>
        /// Returns the defaultImportPath element of the file on disk. It returns null when the file
        /// is missing, cannot be loaded, or lacks that element; exceptions are swallowed here
        /// rather than thrown.
        /// </summary>
        private static XElement SearchElement(string configFilePath)
        {
            XDocument xmlDoc = null;
            if (File.Exists(configFilePath))
            {
                try
                {
                    xmlDoc = XDocument.Load(configFilePath);
                    XElement pathEle = xmlDoc.Root.Element(_defaultImportPathNode);
                    if (pathEle != null)
                    {
                        return pathEle;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads only direct children named 'file', so siblings such as defaultImportPath are
        /// skipped. Each becomes an ExtensionObject: its BaseInfo is built from the attributes and
        /// the 'desc' and 'details' text, and its DirName comes from the dirName attribute.
        /// </summary>
        private static void LoadDataSets(List<ExtensionObject> localPreferences, XElement xeRoot)
        {
            IEnumerable<XElement> XEprefs = from e in xeRoot.Elements() where e.Name == "file" select e;
            if (XEprefs.Count() > 0)
            {
                foreach (XElement xel in XEprefs)
                {
                    XElement xe = xel;
                    string strID = XMLHelper.GetAttrValue(xe, "guid");
                    string strDirName = XMLHelper.GetAttrValue(xe, "dirName");
                    string strTitle = XMLHelper.GetAttrValue(xe, "title");
                    string strVersion = XMLHelper.GetAttrValue(xe, "version");
                    string strAuthor = XMLHelper.GetAttrValue(xe, "author");
                    string strDate = XMLHelper.GetAttrValue(xe, "date");
                    string strIconPath = XMLHelper.Attribute(xe, "iconPath");
                    string strType = XMLHelper.GetAttrValue(xe, "type");
                    // The installDate attribute is read into unInstRegName and passed as the last
                    // Extension constructor argument.
                    string unInstRegName = XMLHelper.GetAttrValue(xe, "installDate");
                    string desc = XMLHelper.GetSubNodeValue(xe, "desc");
                    string details = XMLHelper.GetSubNodeValue(xe, "details");
                    Extension extension = new Extension(strID, strTitle, strVersion, desc, details, strAuthor, strDate, strIconPath, strType, unInstRegName);
                    ExtensionObject obj = new ExtensionObject();
                    obj.BaseInfo = extension;
                    obj.DirName = strDirName;
                    localPreferences.Add(obj);
                }
            }
        }
    }
}
