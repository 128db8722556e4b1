/*
 * Two data holders for device commands. CommandDataParam is a DataParam that also carries a
 * command name, a control command and a nested DataParam. DLT645CommandInfo carries the same name
 * and control command, plus a ParameterConfig and the command Uri.
 */
using System;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 命令参数
    /// </summary>
    public class CommandDataParam : DataParam
    {
        /// <summary>
        /// 命令名称
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// 控制命令
        /// </summary>
        public string ControlCommand { get; set; }

        /// <summary>
        /// 命令参数
        /// </summary>
        public DataParam CommandParameter { get; set; }


        /// <summary>
        /// Leaves NeedAuthority false, because the four-argument base constructor sets it that way.
        /// </summary>
        public CommandDataParam(int indentifier, int length, DRALAVIA.EasyConfig.AccessAuthority authority, bool needBcd)
            : base(indentifier, length, authority, needBcd)
        {

        }

        /// <summary>
        /// The only difference from the other constructor is that NeedAuthority is taken from the
        /// caller.
        /// </summary>
        public CommandDataParam(int indentifier, int length, DRALAVIA.EasyConfig.AccessAuthority authority, bool needBcd, bool needAuthority)
            : base(indentifier, length, authority, needBcd,needAuthority)
        {

        }
    }

    /// <summary>
    /// 命令信息
    /// </summary>
    public class DLT645CommandInfo
    {
        /// <summary>
        /// Set by the constructor, but the public setter lets callers replace it later.
        /// </summary>
        public DRALAVIA.EasyConfig.Uri commandUri { get; set; }

        /// <summary>
        /// 命令名称
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// 控制命令
        /// </summary>
        public string ControlCommand { get; set; }

        /// <summary>
        /// 命令参数
        /// </summary>
        public DRALAVIA.EasyConfig.ParameterConfig CommandParameter { get; set; }


        public DLT645CommandInfo(DRALAVIA.EasyConfig.Uri commandUri)
        {
            this.commandUri = commandUri;
        }
    }
}
