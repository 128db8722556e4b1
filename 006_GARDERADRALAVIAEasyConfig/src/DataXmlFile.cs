using System.IO;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// The XML data file handed to the external DLT645 tool; it lives in the program's data folder.
    /// </summary>
    public static class DataXmlFile
    {
        /// <summary>Full path of the data file.</summary>
        public static string CombinFullName
        {
            get { return Path.Combine(AppConfig.AppDataPath, "Data.xml"); }
        }
    }
}
