/*
 * Extension methods that read typed attribute values from an XElement. A missing attribute or a
 * value that does not parse gives a default (an empty string, 0, the enum's default, or the
 * caller's bool default) instead of throwing.
 */
using System;
using System.Xml.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class XmlHelper
    {
        public static string ObtainStringAttribute(this XElement xElement, string attrName)
        {
            XAttribute xAttribute = xElement.Attribute(attrName);
            if (xAttribute == null)
            {
                return string.Empty;
            }

            return xAttribute.Value;
        }

        public static int ObtainIntAttribute(this XElement xElement, string attrName)
        {
            XAttribute xAttribute = xElement.Attribute(attrName);
            if (xAttribute == null)
            {
                return 0;
            }

            int value;
            // Whole numbers only: "12.5" fails to parse and gives 0, the same result as a missing
            // attribute.
            if (int.TryParse(xAttribute.Value, out value))
            {
                return value;
            }

            return 0;
        }

        public static double ObtainDoubleAttribute(this XElement xElement, string attrName)
        {
            XAttribute xAttribute = xElement.Attribute(attrName);
            if (xAttribute == null)
            {
                return 0;
            }

            double value;
            // Parsing follows the current culture, so which decimal separator is accepted depends
            // on the thread's culture.
            if (double.TryParse(xAttribute.Value, out value))
            {
                return value;
            }

            return 0;
        }

        public static T ObtainEnumAttribute<T>(this XElement xElement, string attrName) where T : struct
        {
            XAttribute xAttribute = xElement.Attribute(attrName);
            if (xAttribute == null)
            {
                return new T();
            }

            T ret;
            // Matching is case-sensitive, so "Red" parses but "red" falls back to the default;
            // numeric strings are accepted too.
            if (Enum.TryParse(xAttribute.Value, false, out ret))
            {
                return ret;
            }

            return new T();
        }

        public static bool ObtainBoolAttribute(this XElement xElement, string attrName, bool defaultValue = false)
        {
            XAttribute xAttribute = xElement.Attribute(attrName);
            if (xAttribute == null)
            {
                return defaultValue;
            }

            bool value;
            // Accepts "true" or "false" in any letter case; values such as "1" or "yes" give
            // defaultValue.
            if (bool.TryParse(xAttribute.Value, out value))
            {
                return value;
            }

            return defaultValue;
        }
    }
}
