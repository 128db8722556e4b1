/*
 * Readers for an XElement's attributes and child elements that differ only in what a missing node
 * yields.
 */
namespace ExtensionService.Util
{
    using System.Xml.Linq;

    /// <summary>
    /// 读取XML元素的属性和子节点
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>
        /// 属性值，没有该属性时为空字符串
        /// </summary>
        public static string GetAttrValue(XElement element, string name)
        {
            // The element itself must not be null; only a missing attribute is handled.
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? string.Empty : attribute.Value;
        }

        /// <summary>
        /// 属性值，没有该属性时为null
        /// </summary>
        public static string Attribute(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            // Unlike GetAttrValue, null here lets callers tell a missing attribute from an empty
            // one.
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// 子节点的文本，没有该子节点时为空字符串
        /// </summary>
        public static string GetSubNodeValue(XElement element, string name)
        {
            XElement subNode = element.Element(name);
            // Element takes the first child with that name, and Value joins all of that child's
            // descendant text.
            return subNode == null ? string.Empty : subNode.Value;
        }
    }

    /// <summary>
    /// 解析XML配置文件的错误号(与StrRes.XMLErrMsg的下标一致)
    /// </summary>
    internal enum XMLParseRes
    {
        FileMissing = 6
    }
}
