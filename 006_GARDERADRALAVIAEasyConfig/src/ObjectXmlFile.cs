/*
 * Reads and writes objects of any XmlSerializer-compatible type as XML files. Load decodes the
 * file as UTF-8 and refuses DTDs; Save writes indented XML without namespace declarations.
 */
using System.IO;
using System.Text;

namespace GARDERA.DRALAVIA.EasyConfig
{
    //文件持久化的帮助类
    public static class ObjectXmlFile
    {
        /// <summary>
        /// 通过xml文件生成对象
        /// </summary>
        /// <typeparam name="T">对象的类型</typeparam>
        /// <param name="filePath">文件路径</param>
        /// <returns>返回对象</returns>
        public static T Load<T>(string filePath)
        {
            // The reader prohibits DTD processing and has no resolver, so a document with a
            // DOCTYPE throws XmlException instead of being read.
            using (var reader = new StreamReader(filePath, Encoding.UTF8))
            using (var xmlReader = System.Xml.XmlReader.Create(reader, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
            {
                //调用系列化的方法将reader列化生成对象
                var ser = new System.Xml.Serialization.XmlSerializer(typeof(T));
                return (T)ser.Deserialize(xmlReader);
            }
        }
        /// <summary>
        /// 通过对象值生成XML文件
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="filePath">xml 文件路径</param>
        /// <param name="obj">要生成xml的对象</param>
        public static void Save<T>(string filePath, T obj)
        {
            System.Xml.XmlWriterSettings setting = new System.Xml.XmlWriterSettings();
            setting.Indent = true;
            setting.NamespaceHandling = System.Xml.NamespaceHandling.OmitDuplicates;
            // XmlWriter.Create creates or overwrites the file at filePath. The finally block
            // disposes the writer, which closes the file even when serialization throws.
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(filePath, setting);
            try
            {
                System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
                // its default xsi and xsd declarations to the root element.
                ns.Add(string.Empty, string.Empty);
                var s = new System.Xml.Serialization.XmlSerializer(typeof(T));
                s.Serialize(writer, obj, ns);
            }
            finally
            {
                writer?.Dispose();
            }
        }
    }
}
