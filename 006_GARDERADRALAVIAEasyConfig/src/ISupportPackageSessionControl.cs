/*
 * Declares session-control queries: a package's session Modbus info, and the AuthorityOnDevice
 * rights for a numeric role id.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 显式会话管理协议业务接口
    /// </summary>
    public interface ISupportPackageSessionControl
    {
        SessionControlModbusInfo QuerySessionControlModbusInfo(string supportPackageId);

        IList<AuthorityOnDevice> QueryAuthorityOnDevicesByRoleId(string supportPackageId, int roleId);
    }
}
