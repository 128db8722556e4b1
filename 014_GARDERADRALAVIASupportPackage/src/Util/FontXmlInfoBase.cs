/*
 * Holds an optional font command map and returns that map's BasicInfo as the font configuration,
 * or null when no map has been assigned.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    /// <summary>
    /// 界面字体Attribute解析类(family/style/weight-仅限字体名称英文设定解析)
    /// </summary>
    public abstract class FontXmlInfoBase
    {
        /// <summary>
        /// Public and settable; the parameterless constructor leaves it null until something
        /// assigns it.
        /// </summary>
        public XmlFontCommandMapBase FontExecCmdMap;
        public FontXmlInfoBase()
        {
        }
        public FontXmlInfoBase(XmlFontCommandMapBase cmd)
        {
            FontExecCmdMap = cmd;
        }

        public virtual FontBasicInfo GetFontConfigInfo()
        {
            if (FontExecCmdMap != null)
            {
                return FontExecCmdMap.BasicInfo;
            }
            return null;
        }
    }

  
}
