/*
 * A numeric parameter used as a group member. It is configured and cloned like NumericalConfig,
 * but it stays silent when its Value changes.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 组合参数中的数值型参数，一般仅作为组合参数的成员使用
    /// </summary>
    public class ComponentNumericalConfig : NumericalConfig
    {
        public ComponentNumericalConfig(Uri uri) : base(uri)
        {
        }

        public override ParameterConfig Clone()
        {
            ComponentNumericalConfig config = new ComponentNumericalConfig(this.Uri);
            config.Format = Format;
            config.Min = Min;
            config.Max = Max;
            config.Multiplicator = Multiplicator;
            config.Step = Step;
            config.Unit = Unit;
            CopyConfigTo(config);
            return config;
        }

        /// <summary>
        /// Empty override: setting Value never raises a "Value" notification, whatever the Uri's
        /// host kind.
        /// </summary>
        protected override void OnValueChanged()
        {
            
        }
    }
}
