/*
 * Font command maps pair a function map with a FontBasicInfo record; the parse variant always sets
 * its type to ParseRecordCommand and creates that record in either constructor, so BasicInfo is
 * never left null there.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    public abstract class XmlFontCommandMapBase : XMLFunctionMap
    {
        /// <summary>
        /// 基本文件信息
        /// </summary>
        public FontBasicInfo BasicInfo;

        public XmlFontCommandMapBase(XMLFunctionMapType cmdType)
            : base(cmdType)
        {
        }
    }

    public class XmlParseFontCommandMap : XmlFontCommandMapBase
    {
        public XmlParseFontCommandMap()
            : base(XMLFunctionMapType.ParseRecordCommand)
        {
            BasicInfo = new FontBasicInfo();
        }

        public XmlParseFontCommandMap(CommCode readCode, CommCode writeCode, int num, int total)
            : base(XMLFunctionMapType.ParseRecordCommand)
        {
            // The total argument is stored as GroupNum, while num becomes FileNum.
            BasicInfo = new FontBasicInfo()
            {
                ReadCode = readCode,
                WriteCode = writeCode,
                FileNum = num,
                GroupNum = total
            };
        }
    }
}
