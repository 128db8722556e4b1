using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    /// <summary>
    /// 故障录波专用解析类（事件表、参数表）
    /// </summary>
    public class XmlParseFaultCommandMap : XmlParseRecordCommandMap
    {
        /// <summary>
        /// 故障录波参数解析对象列表
        /// </summary>
        public List<IRecordVar> RecordParamVarLst { get; set; }
    }

    /// <summary>
    /// 审计记录专用解析类（记录、任务、用户、结果各自的解析表）
    /// </summary>
    public class XmlParseAuditCommandMap : XmlParseRecordCommandMap
    {
        public List<IRecordVar> CodeVarLst { get; set; }

        public List<IRecordVar> TaskVarLst { get; set; }

        public List<IRecordVar> UserVarLst { get; set; }

        public List<IRecordVar> ResultVarLst { get; set; }
    }
}
