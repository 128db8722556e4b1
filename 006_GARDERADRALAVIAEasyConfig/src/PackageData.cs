/*
 * Holds the contents of one support package: its function groups plus register, command,
 * expression and group-property tables keyed by Uri. FindFunctionResource walks the function
 * groups in list order and returns the first resource whose Uri matches, or null.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Extra data for a function group, stored in PackageData.GroupProperties: a tag string and the
    /// attached functions as strings.
    /// </summary>
    class FunctionGroupProperty
    {
        public string Tag { get; set; }

        public IList<string> AttachedFunctions { get; set; }
    }

    class PackageData
    {
        public Uri Uri { get; private set; }
        public List<IDeviceFunctionGroup> FunctionGroups { get; private set; }
        public Dictionary<Uri, FunctionGroupProperty> GroupProperties { get; private set; }
        public Dictionary<Uri, ModbusReg> Registers { get; private set; }
        public Dictionary<Uri, string> Commands { get; private set; }
        public Dictionary<Uri, string> Expressions { get; private set; }
        public PackageData()
        {
            // Each instance gets a Uri built from the support-package host kind. All tables start
            // empty rather than null, so callers can add to them directly.
            Uri = new Uri(new UriHost(Uri.UriHostKind.SupportPackage));
            FunctionGroups = new List<IDeviceFunctionGroup>();
            GroupProperties = new Dictionary<Uri, FunctionGroupProperty>();
            Registers = new Dictionary<Uri, ModbusReg>();
            Commands = new Dictionary<Uri, string>();
            Expressions = new Dictionary<Uri, string>();
        }

        public IDeviceResource FindFunctionResource(Uri uri)
        {
            //这两行代码是为了find方法后可能找到null，所以必须是rootObject声明return类型是IDeviceResource类型
            //另一种方法是后者在find方法后，转换为相应的类型，问题是你一下没法知道前面的find到底返回的是什么类型的，这种就需要用子类先接收
            ParameterConfig find;
            IDeviceResource rootObject;
            // Groups are searched in list order and the first match wins, so when two groups hold
            // the same Uri the earlier one is returned.
            foreach (var functionGroup in FunctionGroups)
            {
                if (functionGroup is ParamConfigGroup)
                {
                    ParamConfigGroup paramConfigGroup = (ParamConfigGroup)functionGroup;
                    find = ParameterConfig.FindConfig(paramConfigGroup.ParameterConfigData, uri);
                    if (find != null)
                    {
                        rootObject = find;
                        return rootObject;
                    }
                }

                // A group that is both a ParamConfigGroup and an IDataItemCollection has both of
                // its collections searched, parameter data first.
                if (functionGroup is IDataItemCollection)
                {
                    var dataItemCollection = (IDataItemCollection) functionGroup;
                    find = ParameterConfig.FindConfig(dataItemCollection.DataItemCollection, uri);
                    if (find != null)
                    {
                        rootObject = find;
                        return rootObject;
                    }
                }

                // Control groups are searched through their own FindControl instead of
                // ParameterConfig.FindConfig.
                if (functionGroup is DeviceControlGroup)
                {
                    var deviceControlGroup = (DeviceControlGroup)functionGroup;
                    IDeviceResource find1 = deviceControlGroup.FindControl(uri);
                    if (find1 != null)
                    {
                        rootObject = find1;
                        return rootObject;
                    }
                }
            }
            // Reached when no group matches, including when FunctionGroups is empty.
            return null;
        }
    }
}
