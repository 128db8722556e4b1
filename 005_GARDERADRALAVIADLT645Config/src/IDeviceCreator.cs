using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System.Xml.Linq;

namespace GARDERA.DRALAVIA.DLT645Config {
    /// <summary>
    /// 设备的创建器接口
    /// </summary>
    public interface IDeviceCreator {
        /// <summary>
        /// 创建成组的设备集合
        /// </summary>
        /// <param name="groupElement">groupElement是组级元素,如AlarmSet</param>
        /// <returns>返回成当前组对应的参数项DataParam的列表</returns>
        List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount);

        /// <summary>
        /// 为创建成的设备集合生成一个树节点
        /// </summary>
        /// <param name="groupElement">groupElement是组级元素,如AlarmSet</param>
        /// <param name="rootNode">需要添加节点的根节点</param>
        void CreateTreeNode(XElement groupElement, ref TNode rootNode);
    }
}
