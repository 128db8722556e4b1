/*
 * Copies a device command's Uri, name and control text into a DLT645CommandInfo for display, and
 * converts its parameter when it has one.
 */
namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 将命令参数转换到界面命令信息
    /// </summary>
    public class CommandConvert
    {
        public static DLT645CommandInfo ConvertDeviceToDisplay(CommandDataParam source)
        {
            var dest = new DLT645CommandInfo(source.Uri);
            dest.CommandName = source.CommandName;
            dest.ControlCommand = source.ControlCommand;
            // Without a parameter, CommandParameter is left unset.
            if (source.CommandParameter != null)
            {
                dest.CommandParameter = DataConvertService.ConvertDeviceToDisplay(source.CommandParameter);
            }
            return dest;
        }
    }
}
