/*
 * Declares user-management queries on a support package: user-detail Modbus info, all roles, and a
 * boolean password check.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 设备用户管理协议业务接口
    /// </summary>
    public interface ISupportPackageUserManagement
    {
        UserManagementModbusInfo QueryUsersDetailModbusInfo(string supportPackageId);

        IList<UserRoleInfo> QureyAllRoles(string supportPackageId);

        bool ValidatePassword(string supportPackageId, string password);
    }
}
