/*
 * Pairs a grid row view model with the ParameterConfig it shows. Both are fixed at construction.
 */
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public class RowInfo
    {
        #region Public properties
        public RowDataViewModel Row { get; private set; }
        public ParameterConfig Config { get; private set; }
        #endregion

        #region Constructor Summary
        public RowInfo(RowDataViewModel row, ParameterConfig config)
        {
            Row = row;
            Config = config;
        }
        #endregion
    }
}
