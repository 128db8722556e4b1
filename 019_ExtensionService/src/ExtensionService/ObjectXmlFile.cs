/*
 * Converts objects to and from XML with XmlSerializer. Input is UTF-8 text read from a file path,
 * from a stream, or from a named entry in a resources file; output is indented XML written to a
 * file. The resource overload finds the entry by its key and passes that entry's stream to the
 * stream overload. The file-path overload reads with the same encoding and serializer but on its
 * own reader.
 */
namespace ExtensionService
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Resources;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public static class ObjectXmlFile
    {
        /// <summary>
        /// 从文件中加载对象.
        /// </summary>
        /// <typeparam name="T">对象的类型.</typeparam>
        /// <param name="filePath">要加载的文件的路径.</param>
        /// <returns>生成的对象.</returns>
        public static T Load<T>(string filePath)
        {
            using (StreamReader reader = new StreamReader(filePath, Encoding.UTF8))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                return (T)xs.Deserialize(reader);
            }
        }

        /// <summary>
        /// 从程序集中加载对象.
        /// </summary>
        /// <typeparam name="T">对象的类型.</typeparam>
        /// <param name="dllPath">程序集的路径.</param>
        /// <param name="resourceName">对象对应的资源名.</param>
        /// <returns>生成的对象.</returns>
        public static T Load<T>(string dllPath, string resourceName)
        {
            // ResourceReader enumerates the entries of a .resources file, and the first entry
            // whose key equals resourceName is used. Its value is cast to Stream, so any other
            // kind of value makes the cast throw InvalidCastException.
            using (ResourceReader reader = new ResourceReader(dllPath))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    if (entry.Key.Equals(resourceName))
                    {
                        return Load<T>((Stream)entry.Value);
                    }
                }
            }
            // Reached only when no entry key matches; the missing resource name becomes the
            // exception message.
            throw new EntryPointNotFoundException(resourceName);
        }

        /// <summary>
        /// 从数据流中加载对象.
        /// </summary>
        /// <typeparam name="T">对象的类型.</typeparam>
        /// <param name="stream">要加载的数据流.</param>
        /// <returns>生成的对象.</returns>
        public static T Load<T>(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream, so that stream cannot be
            // read again after this call returns.
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                return (T)xs.Deserialize(reader);
            }
        }

        /// <summary>
        /// 保存对象到文件.
        /// </summary>
        /// <typeparam name="T">对象的类型.</typeparam>
        /// <param name="filePath">文件的路径.</param>
        /// <param name="obj">要保存的对象.</param>
        public static void Save<T>(string filePath, T obj)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // OmitDuplicates drops namespace declarations that repeat ones already in scope,
            // keeping the saved file smaller.
            settings.NamespaceHandling = NamespaceHandling.OmitDuplicates;
            using (XmlWriter writer = XmlWriter.Create(filePath, settings))
            {
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // its default xsi and xsd declarations to the root element.
                namespaces.Add(string.Empty, string.Empty);
                XmlSerializer xs = new XmlSerializer(typeof(T));
                xs.Serialize(writer, obj, namespaces);
            }
        }
    }
}
