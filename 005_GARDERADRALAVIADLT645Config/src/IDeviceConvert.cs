using System;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config {
    /// <summary>
    /// 该接口提供了设备存放的用于Send和Recv中一个包（packet）数据的设备表示之间的转换方法
    /// </summary>
    /// <typeparam name="T">数据设备的类型</typeparam>
    public interface IDeviceConvert<T> where T : DataParam {
        /// <summary>
        /// 将设备数据类实例转换成显示的配置类实例的引用
        /// </summary>
        /// <param name="source">source：源参数</param>
        /// <returns>返回配置类实例的引用</returns>
        ParameterConfig ConvertDeviceToDisplay(T source);

        /// <summary>
        /// 将设备数据类实例转换成显示的配置类实例
        /// </summary>
        /// <param name="source">源参数source：数据设备数据类型</param>
        /// <param name="dest">目标参数dest：配置类变量</param>
        void ConvertDeviceToDisplay(T source, ParameterConfig dest);

        /// <summary>
        /// 对应于显示数据变换成设备数据
        /// </summary>
        /// <param name="source">显示配置类</param>
        /// <param name="dest">数据设备类型</param>
        void ConvertDisplayValueToDevice(ParameterConfig source, T dest);

        /// <summary>
        /// 将设备以一个packet中的原始数据重新设置给设备的数据模型
        /// </summary>
        /// <param name="source">源参数source是泛型T</param>
        /// <param name="rawBytes">设备原始的字节数</param>
        void SetDeviceRawData(T source, Byte[] rawBytes);

        /// <summary>
        /// 将设备参数实例的数据模型表示方式转换成字节数
        /// </summary>
        /// <param name="source">源参数source是泛型T</param>
        /// <returns>一个packet中的字节数据</returns>
        byte[] GetDeviceRawData(T source);
    }
}
