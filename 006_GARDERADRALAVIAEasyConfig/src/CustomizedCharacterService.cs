using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Edits customized characters of a device model: the dot matrix of a character config, and
    /// clearing characters stored in a connected device.
    /// </summary>
    public class CustomizedCharacterService
    {
        private const string DataType = "font";

        private readonly DeviceModelInfo _modelInfo;
        private readonly ISupportPackageCustomizedCharacter _business;

        public CustomizedCharacterService(DeviceModelInfo modelInfo)
        {
            _modelInfo = modelInfo;
            _business = BusinessInstanceCreator.Instance<ISupportPackageCustomizedCharacter>();
        }

        /// <summary>The dot matrix layout of the config's character.</summary>
        public CharacterMatrix QueryCharacterMatrix(CustomizedCharacterConfig config)
        {
            return _business.QueryCustomizedCharacterInfo(_modelInfo.SupportPackageId, DataType, config.Index).Matrix;
        }

        /// <summary>
        /// Stores a new dot matrix for the config's character, which makes the character valid.
        /// </summary>
        public void UpdateCharacterMatrix(CustomizedCharacterConfig config, byte[] matrixBytes)
        {
            config.MatrixBytes = matrixBytes;
            config.IsValid = true;
        }

        /// <summary>
        /// Empties the config's character: no character, a zeroed matrix, and not valid.
        /// </summary>
        public void ClearCharacterContent(CustomizedCharacterConfig config)
        {
            config.Character = string.Empty;
            config.MatrixBytes = new byte[QueryCharacterMatrix(config).MatrixBytesCount];
            config.IsValid = false;
        }

        /// <summary>
        /// Writes zeroed registers over the given characters in the device, which marks their
        /// slots empty.
        /// </summary>
        public void ClearCustomizedCharactersInDevice(OnlineDevice device, List<int> characterIndexes)
        {
            foreach (int index in characterIndexes)
            {
                ModbusReg reg = _business.QueryModbusRegOfCustomizedCharacterConfig(_modelInfo.SupportPackageId, DataType, index);
                if (reg != null)
                {
                    reg.ResetData();
                    device.Device.DevCommService.RegCommService.WriteRegisters(reg);
                }
            }
        }
    }
}
