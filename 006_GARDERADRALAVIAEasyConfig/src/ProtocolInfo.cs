namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ProtocolInfo
    {
        public string ProtocolStr { get; private set; }
        public string ProtocolType { get; private set; }

        public ProtocolInfo(string text, string type)
        {
            ProtocolStr = text;
            ProtocolType = type;
        }

        /// <summary>
        /// Spaces and case are ignored only for the QUALATIA Modbus RTU match, which maps to a
        /// localized label; any other type is returned unchanged, with its spaces.
        /// </summary>
        public static string ProtocolTypeToStr(string type)
        {
            string str = type.Replace(" ", "");
            if (str.ToLowerInvariant() == "sgccmodbusrtu")
            {
                return Properties.Resources.Connect_QualatiaProtocol;
            }

            return type;
        }
    }
}
