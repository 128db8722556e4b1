/*
 * Reads and writes objects as UTF-8 XML with XmlSerializer, from a plain file, a stream, or a
 * named entry inside a .NET resources file read by ResourceReader.
 */
using System;
using System.Collections;
using System.IO;
using System.Resources;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
namespace AdvancedConfigManager
{
	public static class ObjectXmlFile
	{
		public static T Load<T>(string filePath)
		{
			using (StreamReader streamReader = new StreamReader(filePath, Encoding.UTF8))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
				return (T)((object)xmlSerializer.Deserialize(streamReader));
			}
		}
		
		/// <summary>
		/// Scans the entries in order and deserializes the first whose key equals resourceName. Its
		/// value must be a Stream or the cast throws, and no match raises
		/// EntryPointNotFoundException.
		/// </summary>
		public static T Load<T>(string dllPath, string resourceName)
		{
			using (ResourceReader resourceReader = new ResourceReader(dllPath))
			{
				foreach(var val in resourceReader)
				{
					var entry = (DictionaryEntry)val;
					if (entry.Key.Equals(resourceName))
					{
						return Load<T>((Stream)entry.Value);
					}
				}
				throw new EntryPointNotFoundException(resourceName);
			}
		}
		
		public static T Load<T>(Stream stream)
		{
			// Disposing the reader also closes the stream passed in.
			using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
				return (T)((object)xmlSerializer.Deserialize(streamReader));
			}
		}
		
		public static void Save<T>(string filePath, T obj)
		{
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
			xmlWriterSettings.NamespaceHandling = NamespaceHandling.OmitDuplicates;
			using (XmlWriter xmlWriter = XmlWriter.Create(filePath, xmlWriterSettings))
			{
				XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
				// Registering an empty prefix drops the default xsi and xsd namespace declarations
				// from the written root element.
				xmlSerializerNamespaces.Add(string.Empty, string.Empty);
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
				xmlSerializer.Serialize(xmlWriter, obj, xmlSerializerNamespaces);
			}
		}
	}
}
