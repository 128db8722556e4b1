/*
 * Reads a device model XML file, rooted at DataTable, or a command XML file, rooted at
 * CommandInfo, and turns it into either a flat list of DataParam objects or a tree under a TNode.
 * For each child element of DataTable, the Type attribute and the root's DevType and Version pick
 * a creator from DeviceCreateFactory. After those, Config children are handed to the CustomCreator
 * singleton. Command files go as a whole to the CommandCreator singleton. The command methods
 * swallow every exception; the model methods let load and parse errors propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 配置服务类
    /// </summary>
    public class ConfigurationService
    {
        /// <summary>
        /// 生成表格数据
        /// </summary>
        /// <param name="modelFilePath"></param>
        /// <returns></returns>
        public static List<DataParam> CreateDeviceConfiguration(string modelFilePath)
        {
            List<DataParam> result = new List<DataParam>();
            XDocument doc = XDocument.Load(modelFilePath); //加载文档

            XElement flagEle = doc.Element("DataTable");

            // Missing or non-integer PhaseCount or CircuitCount attributes fall back to 0, because
            // XmlHelper catches the failure.
            int phaseCount = XmlHelper.GetElementAttrInt(flagEle, "PhaseCount", 0, System.Globalization.NumberStyles.Integer);
            int circuitCount = XmlHelper.GetElementAttrInt(flagEle, "CircuitCount", 0, System.Globalization.NumberStyles.Integer);
            string devType = XmlHelper.GetElementAttr(flagEle, "DevType", "");
            string version = XmlHelper.GetElementAttr(flagEle, "Version", "");

            foreach (var node in flagEle.Elements())
            {
                string creatorType = XmlHelper.GetElementAttr(node, "Type", "");
                // Children whose Type has no creator come back null and are skipped, so unknown
                // elements add nothing.
                IDeviceCreator creator = DeviceCreateFactory.GetCreator(creatorType, devType, version);
                if (creator != null)
                {
                    var ps = creator.CreateDeviceParams(node, phaseCount, circuitCount);
                    result.AddRange(ps);
                }
            }
            #region 加载自定制数据
            // The Option element is passed to CustomCreator before any Config element is
            // processed, on the same singleton instance.
            var optionEle = flagEle.Elements().FirstOrDefault(o => o.Name == "Option");
            if (optionEle != null)
            {
                CustomCreator.GetInstance().CreateOptions(optionEle);
            }
            // A second pass over the children appends custom parameters, so they always come after
            // the factory-created ones in the result.
            foreach (var node in flagEle.Elements())
            {
                if (node.Name == "Config")
                {
                    var ps = CustomCreator.GetInstance().CreateDeviceParams(node, phaseCount, circuitCount);
                    result.AddRange(ps);
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 加载配置信息树
        /// </summary>
        /// <param name="modelFilePath"></param>
        /// <param name="rootNode"></param>
        public static void GetConfigurationTreeNode(string modelFilePath, ref TNode rootNode)
        {
            // Reads the same root attributes as CreateDeviceConfiguration. Here phaseCount and
            // circuitCount are not used, and no Option element is processed.
            XDocument doc = XDocument.Load(modelFilePath);
            XElement flagEle = doc.Element("DataTable");
            int phaseCount = XmlHelper.GetElementAttrInt(flagEle, "PhaseCount", 0, System.Globalization.NumberStyles.Integer);
            int circuitCount = XmlHelper.GetElementAttrInt(flagEle, "CircuitCount", 0, System.Globalization.NumberStyles.Integer);
            string devType = XmlHelper.GetElementAttr(flagEle, "DevType", "");
            string version = XmlHelper.GetElementAttr(flagEle, "Version", "");
            foreach (var node in flagEle.Elements())
            {
                string creatorType = XmlHelper.GetElementAttr(node, "Type", "");
                IDeviceCreator creator = DeviceCreateFactory.GetCreator(creatorType, devType, version);
                if (creator != null)
                {
                    // rootNode is passed by ref, so a creator may replace the node instance and
                    // not only add children to it.
                    creator.CreateTreeNode(node, ref rootNode);
                }
            }
            #region 加载自定制数据
            foreach (var node in flagEle.Elements())
            {
                if (node.Name == "Config")
                {
                    CustomCreator.GetInstance().CreateTreeNode(node, ref rootNode);
                }
            }
            #endregion
        }

        /// <summary>
        /// 生成表格数据
        /// </summary>
        /// <param name="cmdFilePath"></param>
        /// <returns></returns>
        public static List<DataParam> CreateDeviceCommandInfo(string cmdFilePath)
        {
            try
            {
                List<DataParam> result = new List<DataParam>();
                XDocument doc = XDocument.Load(cmdFilePath); //加载文档

                XElement flagEle = doc.Element("CommandInfo");

                string devType = XmlHelper.GetElementAttr(flagEle, "DevType", "");
                string version = XmlHelper.GetElementAttr(flagEle, "Version", "");

                // Unlike the model file, CircuitCount defaults to 1 here. The phase count passed
                // on is fixed at 0.
                int circuitCount = XmlHelper.GetElementAttrInt(flagEle, "CircuitCount", 1, System.Globalization.NumberStyles.Integer);
                var ps = CommandCreator.GetInstance().CreateDeviceParams(flagEle, 0, circuitCount);
                result.AddRange(ps);

                return result;
            }
            catch (Exception)
            {

                // Any failure, such as a missing file, bad XML or a creator exception, yields an
                // empty list, so callers cannot tell an error from a file with no commands.
                return new List<DataParam>(); ;
            }
        }

        /// <summary>
        /// 加载配置信息树
        /// </summary>
        /// <param name="cmdFilePath"></param>
        /// <param name="rootNode"></param>
        public static void GetCmdTreeNode(string cmdFilePath, ref TNode rootNode)
        {
            try
            {
                XDocument doc = XDocument.Load(cmdFilePath);
                XElement flagEle = doc.Element("CommandInfo");
                string devType = XmlHelper.GetElementAttr(flagEle, "DevType", "");
                string version = XmlHelper.GetElementAttr(flagEle, "Version", "");

                // Exceptions are discarded, so on failure rootNode keeps whatever state
                // CommandCreator had built before the throw.
                CommandCreator.GetInstance().CreateTreeNode(flagEle, ref rootNode);
            }
            catch (Exception)
            {
            }
        }
    }
}
