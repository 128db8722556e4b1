/*
 * Evaluates an expression against one online device: the constructor resolves the support package
 * service and builds a register accessor for that device, and each Calculate call hands both to
 * the service and converts the double it returns.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Windows.Forms;
    using GARDERA.ZENRIREX.Framework;

    /// <summary>
    /// 表达式计算器
    /// </summary>
    public class ExpressionCalculator
    {
        private readonly IDeviceSupportPackageBusiness _supportPackageService;

        private readonly IRegisterAccessor _registerAccessor;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="device">设备</param>
        public ExpressionCalculator(OnlineDevice device)
        {
            _supportPackageService = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            _registerAccessor = DevRegAccessor.BuildDevRegAccessor(device);
        }

        /// <summary>
        /// 计算
        /// </summary>
        /// <typeparam name="T">转换结果类型</typeparam>
        /// <param name="expression">表达式</param>
        /// <param name="regDataFromDev">数据从设备获取（表使用寄存器表时用）</param>
        /// <returns>结果</returns>
        public T Calculate<T>(string expression, bool regDataFromDev = true)
        {
            double result = _supportPackageService.ComputeExpression(_registerAccessor.PackageId, expression, regDataFromDev, _registerAccessor);
            // Convert.ChangeType rounds to the nearest integer for integral T, e.g. 12.7 becomes
            // 13, and throws when the double cannot be converted to T.
            return (T)System.Convert.ChangeType(result, typeof(T));
        }
    }
}
