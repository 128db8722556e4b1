/*
 * Chooses a device creator from a group name. type is compared in turn against each creator's
 * GroupName. The first match returns that creator's GetInstance() result, so every call for one
 * group goes through that creator's own GetInstance. devType and version are accepted but play no
 * part in the choice.
 */
using GARDERA.DRALAVIA.SupportPackage;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class DeviceCreateFactory
    {
        public static IDeviceCreator GetCreator(string type, string devType, string version)
        {
            // Uses string equality, which is ordinal and case-sensitive, so a name that differs
            // only in letter case matches no group.
            if (type == EnergyGeneralCreator.GroupName)
            {
                return EnergyGeneralCreator.GetInstance();
            }
            else if (type == ParameterDataGeneralCreator.GroupName)
            {
                return ParameterDataGeneralCreator.GetInstance();
            }
            else if (type == PrepaymentGeneralCreator.GroupName)
            {
                return PrepaymentGeneralCreator.GetInstance();
            }
            else if (type == TouGeneralCreator.GroupName)
            {
                return TouGeneralCreator.GetInstance();
            }
            else if (type == MalignantloadGeneralCreator.GroupName)
            {
                return MalignantloadGeneralCreator.GetInstance();
            }
            else if (type == OtherParamGeneralCreator.GroupName)
            {
                return OtherParamGeneralCreator.GetInstance();
            }
            else if (type == RecordCreator.GroupName)
            {
                return RecordCreator.GetInstance();
            }
            else if (type == CustomCreator.GroupName)
            {
                return CustomCreator.GetInstance();
            }
            // Returned when type equals none of the eight group names, so callers must check the
            // result for null before using it.
            return null;
        }

    }
}
