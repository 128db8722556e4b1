/*
 * Holds the settings of one digital status channel, with one constructor for filling properties
 * afterwards and one that sets all of them at once.
 */
namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    /// <summary>
    /// 数字通道类
    /// </summary>
    public class DigitalChan
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 通道名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// a/b/c/1\a/2\b/3\c/4\a/5\b/6\c/7\a/8\b/9\c/10\a/11\b/12\
        /// </summary>
        public string PhaseTrait { get; set; }
        /// <summary>
        /// GJ:断路器/GB:隔离器/YJ:远跳
        /// </summary>
        public string CCBM { get; set; }
        /// <summary>
        /// 正常状态（相量表FT3报文发送数据类型0=’开‘，255=’合‘）
        /// </summary>
        public byte State { get; set; }

        /// <summary>
        /// Order stays 0 and Name stays null until they are assigned, while the phase trait and
        /// kind start as empty strings.
        /// </summary>
        public DigitalChan()
        {
            this.PhaseTrait = "";
            this.CCBM = "";
            this.State = 1;
        }

        /// <summary>
        /// The phase trait and kind can be omitted and then default to empty, as in the
        /// parameterless constructor; the state has no default here and must be passed.
        /// </summary>
        public DigitalChan(int _order, string _name, byte _state,
            string _phaseTrait = "", string _ccbm = "")
        {
            this.Order = _order;
            this.Name = _name;
            this.PhaseTrait = _phaseTrait;
            this.CCBM = _ccbm;
            this.State = _state;
        }
    }
}
