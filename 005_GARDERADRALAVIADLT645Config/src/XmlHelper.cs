/*
 * Static attribute helpers for XElement. Any failure, including a null node, falls back to a
 * caller-supplied default instead of throwing.
 */
using System;
using System.Xml.Linq;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// XML帮助类
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attrName"></param>
        /// <param name="defaultVal"></param>
        /// <returns></returns>
        public static string GetElementAttr(XElement node, string attrName, string defaultVal = "")
        {
            try
            {
                // A missing attribute makes Attribute return null, and the resulting exception is
                // caught to return defaultVal.
                return node.Attribute(attrName).Value;
            }
            catch (Exception)
            {
                return defaultVal;
            }
        }

        /// <summary>
        /// 获取属性值(转换为int型)
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attrName"></param>
        /// <param name="defaultVal"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public static int GetElementAttrInt(XElement node, string attrName, int defaultVal = 0, System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Integer)
        {
            try
            {
                string val = node.Attribute(attrName).Value;
                // Missing, non-numeric or out-of-range text returns defaultVal. For example, "12"
                // gives 12 and "abc" gives the default.
                return int.Parse(val, style);
            }
            catch (Exception)
            {
                return defaultVal;
            }
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attrName"></param>
        /// <param name="value"></param>
        /// <param name="useOrigin">是否将替换标记替换为原始标记并使用</param>
        public static void SetElementAttr(XElement node, string attrName, string value, bool useOrigin = true)
        {
            // In this mode an existing attribute is written back unchanged, and value is used only
            // when the attribute is absent.
            if (useOrigin)
            {
                string curValue = GetElementAttr(node, attrName, value);
                node.SetAttributeValue(attrName, curValue);
            }
            else
            {
                // Overwrites the attribute, or adds it if it is missing.
                node.SetAttributeValue(attrName, value);
            }
        }

    }
}
