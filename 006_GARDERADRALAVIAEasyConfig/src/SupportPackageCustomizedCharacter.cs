using System.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Adapts a support package's font data into customized character information and the Modbus
    /// file registers that hold each character: the character code followed by its dot matrix.
    /// </summary>
    public class SupportPackageCustomizedCharacter : ISupportPackageCustomizedCharacter
    {
        private readonly IDevSupportService _devSupportService;

        public SupportPackageCustomizedCharacter(IDevSupportService service)
        {
            _devSupportService = service;
        }

        /// <summary>
        /// GroupNum groups of CountPerGroup characters; 0 when the package has no font data.
        /// </summary>
        public int QueryCustomizedCharactersCount(string supportPackageId, string dataType)
        {
            FontBasicInfo fontInfo = _devSupportService.GetFontConfigInfo(supportPackageId);
            return fontInfo == null ? 0 : fontInfo.GroupLst.Count * fontInfo.CountPerGroup;
        }

        /// <summary>
        /// The code and matrix layout of the group that holds the character; null when the index is
        /// outside every group.
        /// </summary>
        public CustomizedCharacterInfo QueryCustomizedCharacterInfo(string supportPackageId, string dataType, int characterIndex)
        {
            FontBasicInfo fontInfo = _devSupportService.GetFontConfigInfo(supportPackageId);
            FontGroupConfig group = FindGroup(fontInfo, characterIndex);
            if (group == null)
            {
                return null;
            }

            return new CustomizedCharacterInfo
            {
                Index = characterIndex,
                Encoding = new CharacterEncoding
                {
                    Encoding = group.InnerCode.EncodeType,
                    BytesCount = group.InnerCode.Lenght,
                    ByteOrder = group.InnerCode.Endianness
                },
                Matrix = new CharacterMatrix
                {
                    Width = group.PatternConfig.Width,
                    Height = group.PatternConfig.Height,
                    Format = group.PatternConfig.Format,
                    Mode = group.PatternConfig.Mode,
                    ByteOrder = group.PatternConfig.Endianness,
                    FontName = group.PatternConfig.FontName,
                    FontSize = group.PatternConfig.FontSize,
                    MatrixBytesCount = group.PatternConfig.Lenght
                }
            };
        }

        /// <summary>
        /// The characters are consecutive records of the font file, one word per register; a
        /// character takes (code bytes + matrix bytes) / 2 registers. Null when the index is
        /// outside every group.
        /// </summary>
        public ModbusReg QueryModbusRegOfCustomizedCharacterConfig(string supportPackageId, string dataType, int characterIndex)
        {
            FontBasicInfo fontInfo = _devSupportService.GetFontConfigInfo(supportPackageId);
            FontGroupConfig group = FindGroup(fontInfo, characterIndex);
            if (group == null)
            {
                return null;
            }

            int wordCount = (group.InnerCode.Lenght + group.PatternConfig.Lenght) / 2;
            var reg = new ModbusFileReg
            {
                FileNum = (ushort)fontInfo.FileNum,
                RegCountPerRecord = 1,
                StartAddress = (ushort)(characterIndex * wordCount)
            };
            reg.Data.AddRange(new ushort[wordCount]);
            return reg;
        }

        private static FontGroupConfig FindGroup(FontBasicInfo fontInfo, int characterIndex)
        {
            if (fontInfo == null)
            {
                return null;
            }
            return fontInfo.GroupLst.FirstOrDefault(g => characterIndex >= g.StartIndex && characterIndex < g.StartIndex + fontInfo.CountPerGroup);
        }
    }
}
