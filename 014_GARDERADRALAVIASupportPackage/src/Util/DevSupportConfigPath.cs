/*
 * Builds backslash-joined file paths for XML configuration files from one shared static root
 * prefix. DeviceList.xml sits directly under the root, and every other file sits under a
 * devName\ver subfolder. SetDevSupportRootPath has to be called before the path methods, because
 * until then the prefix is empty and results start with a backslash, e.g. "\DeviceList.xml".
 */
namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    public static class DevSupportConfigPath
    {
        private static string DeviceListXml = "DeviceList.xml";
        private static string RegXml = "Reg.xml";
        private static string CommandXml = "CommandInfo.xml";
        private static string ModelXml = "Model.xml";
        private static string RecordDataRuleXml = "RecordDataInfo.xml";
        private static string VersionXml = "Version.xml";
        private static string OptionXml = "Option.xml";

        /// <summary>
        /// Static and process-wide, so one SetDevSupportRootPath call changes the paths every
        /// caller gets afterwards.
        /// </summary>
        private static string PrefixPath = "";


        public static string RootPath()
        {
            return PrefixPath;
        }

        public static void SetDevSupportRootPath(string path)
        {
            // Stored as given, with no trimming, so a root ending in a backslash yields a doubled
            // separator in every built path.
            PrefixPath = path;
        }

        public static string DeviceListXmlPath()
        {
            return PrefixPath  + "\\" + DeviceListXml;
        }

        public static string RegXmlPath(string devName, string ver)
        {
            // Example: root "C:\cfg", devName "A", ver "1.0" gives "C:\cfg\A\1.0\Reg.xml"; the
            // other per-version methods differ only in the file name.
            return PrefixPath  + "\\" + devName + "\\" + ver + "\\" + RegXml;
        }

        public static string CommandInfoXmlPath(string devName, string ver)
        {
            return PrefixPath  + "\\" + devName + "\\" + ver + "\\" + CommandXml;
        }

        public static string ModelXmlPath(string devName, string ver)
        {
            return PrefixPath  + "\\" + devName + "\\" + ver + "\\" + ModelXml;
        }

        public static string RecordDataRuleXmlPath(string devName, string ver)
        {
            return PrefixPath  + "\\" + devName + "\\" + ver + "\\" + RecordDataRuleXml;
        }

        public static string VersionXmlPath(string devName, string ver)
        {
            return PrefixPath  + "\\" + devName + "\\" + ver + "\\" + VersionXml;
        }

        public static string OptionXmlPath(string devName, string ver)
        {
            return PrefixPath  + "\\" + devName + "\\" + ver + "\\" + OptionXml;
        }
    }
}
