/*
 * Declares reads from a file path of address lists, remote-address maps, integer-keyed parameter
 * maps and serial numbers, each returning a message through an out parameter.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.Toolkits.Interface
{
    public interface IAddrListService
    {
        List<string> GetAddressList(string path, string sheetName, out string msg);
        Dictionary<string, string> GetDevRomoteAddressList(string path, string sheetName, out string msg);
        Dictionary<int, Dictionary<string, string>> GetBatchMultyDownloadParamList(string path, string sheetName, out string msg);
        List<string> GetPqMqttSerialNumberList(string path, out string msg);
    }
}
