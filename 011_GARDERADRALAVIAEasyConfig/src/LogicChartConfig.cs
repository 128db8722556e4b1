/*
 * Stores one logic chart (index, validity flag, name and raw file bytes) as a ParameterConfig
 * under a Uri. Clone creates a new config with a separate copy of the file bytes and calls
 * CopyConfigTo for the inherited state. CloneConfigFrom updates this object from another
 * LogicChartConfig and announces each changed property by name. EqualsTo checks the index, flag
 * and name, then every byte of the file.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class LogicChartConfig : ParameterConfig
    {
        public int Index { get; set; }
        public bool IsValid { get; set; }
        public string ChartName { get; set; }
        public byte[] ChartFileBytes { get; set; }

        public LogicChartConfig(Uri uri)
            : base(uri)
        {
        }

        public override ParameterConfig Clone()
        {
            var config = new LogicChartConfig(Uri);
            config.Index = Index;
            config.IsValid = IsValid;
            config.ChartName = ChartName;
            // Throws NullReferenceException if ChartFileBytes was never set. Copying the array
            // keeps the clone and the source independent.
            config.ChartFileBytes = new byte[ChartFileBytes.Length];
            Array.Copy(ChartFileBytes, config.ChartFileBytes, ChartFileBytes.Length);
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            // The base copy runs unconditionally. If the source is another ParameterConfig type,
            // the chart fields stay unchanged.
            base.CloneConfigFrom(sourceConfig);
            var lgConfig = sourceConfig as LogicChartConfig;
            if (lgConfig != null)
            {
                Index = lgConfig.Index;
                NotifyPropertyChanged("Index");
                IsValid = lgConfig.IsValid;
                NotifyPropertyChanged("IsValid");
                ChartName = lgConfig.ChartName;
                NotifyPropertyChanged("ChartName");
                // The source's ChartFileBytes must be non-null, and the copy breaks any sharing of
                // the array between the two configs.
                ChartFileBytes = new byte[lgConfig.ChartFileBytes.Length];
                Array.Copy(lgConfig.ChartFileBytes, ChartFileBytes, lgConfig.ChartFileBytes.Length);
                NotifyPropertyChanged("ChartFileBytes");
            }
        }

        public override bool EqualsTo(object obj)
        {
            var lc = obj as LogicChartConfig;
            if (lc != null)
            {
                if (lc.Index != Index)
                {
                    return false;
                }
                if (lc.IsValid != IsValid)
                {
                    return false;
                }
                if (lc.ChartName != ChartName)
                {
                    return false;
                }
                // Differing lengths end the comparison early. When the lengths are equal, the loop
                // below cannot run past either array.
                if (lc.ChartFileBytes.Length != ChartFileBytes.Length)
                {
                    return false;
                }
                for (var i = 0; i < lc.ChartFileBytes.Length; i++)
                {
                    if (lc.ChartFileBytes[i] != ChartFileBytes[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            // Null or a non-LogicChartConfig argument compares unequal.
            return false;
        }
    }
}
