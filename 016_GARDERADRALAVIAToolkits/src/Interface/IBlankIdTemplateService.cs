/*
 * Declares writers of template and result files at a given path, each reporting success as a bool;
 * one also returns error text, and two take rows keyed by integer.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;

namespace GARDERA.DRALAVIA.Toolkits.Interface
{
    public interface IBlankIdTemplateService
    {
        bool Generate350IdTemplate(string path);
        bool Generate645IdTemplate(string path);
        bool Generate645BatchReadResult(string path, List<string> msg);
        bool Generate350BatchMultyDownloadTemplate(string path, Dictionary<int, List<string>> datas,
            List<string> examples, out string errMsg);
        bool GeneratePqMqttSerialNumberTemplate(string path);
        bool GenerateSimpleData(string path, Dictionary<int, List<string>> data);
    }
}
