/*
 * Lets enum members carry a text label through an attribute, then reads it back with an extension
 * method that finds the member's field by name through reflection.
 */
using System;
using System.Reflection;

/*使用代码示例：
    private enum testEnum
    {
        [StringValue("hello enum 1")]
        enum1 = 1,
        [StringValue("hello enum 2")]
        enum2 = 2
    }
 */
namespace MaintainPlatform
{
    public class StringValueAttribute : Attribute
    {
        public string StringValue
        {
            get; protected set;
        }
        public StringValueAttribute(string value)
        {
            this.StringValue = value;
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// Finds the field named by value.ToString(), so value must equal a declared member; e.g.
        /// enum1 resolves to field enum1 and yields "hello enum 1", while a member without the
        /// attribute yields null.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            Type type = value.GetType();
            FieldInfo fieldInfo = type.GetField(value.ToString());

            StringValueAttribute[] attribs = fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];

            return attribs.Length > 0 ? attribs[0].StringValue : null;
        }
    }
}
