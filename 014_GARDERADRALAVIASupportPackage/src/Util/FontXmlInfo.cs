using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    /// <summary>
    /// 界面字体Attribute解析类(family/style/weight-仅限字体名称英文设定解析)
    /// </summary>
    /// <example>
    /// xml format sample:
    /// <![CDATA[
    /// <Vaule ... family="WenQuanYi Micro Hei" style="&lt;GlyphTypeface&gt;&#xD;&#xA;  &lt;GlyphTypeface.Weights&gt;&#xD;&#xA;    &lt;FontWeight x:Key=&quot;Normal&quot;&gt;Normal&lt;/FontWeight&gt;&#xD;&#xA;  &lt;/GlyphTypeface.Weights&gt;&#xD;&#xA;  &lt;GlyphTypeface.Styles&gt;&#xD;&#xA;    &lt;FontStyle x:Key=&quot;Normal&quot;&gt;Normal&lt;/FontStyle&gt;&#xD;&#xA;  &lt;/GlyphTypeface.Styles&gt;&#xD;&#xA;&lt;/GlyphTypeface&gt;" weight="Normal" .../>
    /// ]]>
    /// </example>
    public class FontXmlInfo : FontXmlInfoBase
    {
        public FontXmlInfo()
        {
            // Defaults to the XML parsing command map.
            FontExecCmdMap = new XmlParseFontCommandMap();
        }

        public FontXmlInfo(XmlFontCommandMapBase cmdMap)
            : base(cmdMap)
        {
        }
    }
}
