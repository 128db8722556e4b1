/*
 * Declares a two-step report writer: initialise at a path, then write sheet configurations,
 * flagging the last call.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;

namespace GARDERA.DRALAVIA.Toolkits.Interface
{
    public interface IReportService
    {
        bool InitConfigReport(string path, out string msg);
        bool WriteDataToConfigReport(List<SheetConfig> configSheets, out string msg, bool isEnd);
    }
}
