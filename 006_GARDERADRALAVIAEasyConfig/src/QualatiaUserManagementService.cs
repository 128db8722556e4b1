/*
 * Manages user accounts on a device through Modbus registers. Each Begin method runs its register
 * reads or writes on a TaskExecutor and then raises the matching completion event of the base
 * class. A refresh fills the cached _users list. The add check uses that cache, and neither add
 * nor delete updates it, so callers must refresh to see changes. The current connection's password
 * is cached, checked by ValidatePassword, and replaced after a successful change.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>SGCC装置的用户管理服务</summary>
    public class QualatiaUserManagementService : UserManagementService
    {
        private readonly RegisterCommHelper _registerCommHelper;
        private readonly string _packageId;
        /// <summary>
        /// Starts as the password from the connection settings and is replaced after each
        /// successful password write.
        /// </summary>
        private string _userOriginalPassword;

        private readonly ISupportPackageUserManagement _supportPackageUserManagement;
        private readonly UserManagementModbusInfo _userManagementModbusInfo;
        private readonly TaskExecutor _taskExecutor;
        private readonly List<UserInfo> _users;

        /// <summary>初始化</summary>
        /// <param name="device">联机设备</param>
        public QualatiaUserManagementService(OnlineDevice device)
        {
            _registerCommHelper = new RegisterCommHelper(device.Device.DevCommService.RegCommService);
            _packageId = device.ModelInfo.SupportPackageId;
            // The cast throws InvalidCastException for any other communication service type;
            // BuildUserManagementService creates this class only for the QualatiaRtu type.
            _userOriginalPassword = ((QualatiaCommService)device.Device.DevCommService).Settings.Password;

            _supportPackageUserManagement = BusinessInstanceCreator.Instance<ISupportPackageUserManagement>();
            // The register layout for user data is looked up once, by the device's support package
            // id.
            _userManagementModbusInfo = _supportPackageUserManagement.QueryUsersDetailModbusInfo(_packageId);
            _taskExecutor = new TaskExecutor(this);

            _users = new List<UserInfo>();
        }

        #region Overrides of UserManagementService

        /// <summary>
        /// 当前已获取的用户列表
        /// </summary>
        public override IList<UserInfo> Users
        {
            get { return _users; }
        }

        /// <summary>
        /// 开始获取装置中定义的用户信息数据
        /// </summary>
        /// <remarks>操作完成触发<see cref="UserManagementService.RefreshUsersCompleted" /></remarks>
        public override void BeginRefeshUsersInfo()
        {
            _taskExecutor.BeginExecute(() =>
            {

                var userInfos = _userManagementModbusInfo.UsersInfo;
                var regs = new List<ModbusReg>(userInfos);     //将用户数据连同用户数量的寄存器一同读出
                regs.Add(_userManagementModbusInfo.UserCount);

                // One batch read fills the register objects, which are then parsed in place.
                _registerCommHelper.ReadRegisters(regs);

                // The old list is cleared only after the read succeeds, so a failed read leaves
                // the previous users in place.
                _users.Clear();
                // User data takes three registers per user: role id, then name, then password.
                // Example: user i = 2 uses entries 6, 7 and 8. The loop stops at the first role id
                // of 0, so no slot after an empty one is read.
                for (int i = 0; i < _userManagementModbusInfo.MaxUserCount; i++)
                {
                    int roleId = Convert.ToInt32(userInfos[i * 3].ParseRegData());
                    if (roleId == 0)
                    {
                        break;
                    }

                    UserInfo user = new UserInfo();
                    user.RoleId = roleId;
                    // Name and password are decoded as ASCII.
                    user.UserName = userInfos[i * 3 + 1].ParseStringInReg(Encoding.ASCII);
                    user.Password = userInfos[i * 3 + 2].ParseStringInReg(Encoding.ASCII);

                    _users.Add(user);
                }
            }, (sender, args) =>
            {
                NotifyRefeshUsersCompleted(args);
            });
        }

        /// <summary>
        /// 开始创建一个指定用户
        /// </summary>
        /// <param name="user">新用户信息</param>
        /// <remarks>操作完成触发<see cref="UserManagementService.AddUserCompleted" /></remarks>
        public override void BeginAddUser(UserInfo user)
        {
            _taskExecutor.BeginExecute(() =>
            {
                int count = _users.Count;
                // The check uses the count cached by the last refresh, not the device's own count.
                // This exception is thrown before the try block, so no failure log entry is
                // written for it.
                if (count == _userManagementModbusInfo.MaxUserCount)
                {
                    throw new UserManagementException(Properties.Resources.Exception_User_Count_Reach_Upper_Limit);
                }

                // Values are stored into the register objects first and then sent in one write.
                _userManagementModbusInfo.AddUserAuthority.StoreRegData(user.RoleId);
                _userManagementModbusInfo.AddUserName.StoreString(user.UserName, Encoding.ASCII);
                _userManagementModbusInfo.AddUserPassword.StoreString(user.Password, Encoding.ASCII);

                try
                {
                    try
                    {
                        // Registers are written in this order: command, authority, name, password.
                        _registerCommHelper.WriteRegisters(new List<ModbusReg>()
                        {
                            _userManagementModbusInfo.AddUserCommand,
                            _userManagementModbusInfo.AddUserAuthority,
                            _userManagementModbusInfo.AddUserName,
                            _userManagementModbusInfo.AddUserPassword
                        });

                        LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_AddUserSucceeded, user.UserName));
                    }
                    catch (ModbusException)
                    {
                        // Only Modbus errors are turned into UserManagementException. The outer
                        // catch logs any exception, wrapped or not, as a failed add and rethrows
                        // it out of the task body.
                        throw new UserManagementException(Properties.Resources.Exception_FailToAddUser);
                    }
                }
                catch (Exception)
                {
                    LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_AddUserFailed, user.UserName));
                    throw;
                }
            }, (sender, args) =>
            {
                NotifyAddUserCompleted(args);
            });
        }

        /// <summary>
        /// 开始删除用户
        /// </summary>
        /// <param name="userIndex">待删除用户的索引（ <see cref="Users"/>基于0的索引）</param>
        /// <remarks>操作完成触发<see cref="UserManagementService.DeleteUserCompleted" /></remarks>
        public override void BeginDeleteUser(int userIndex)
        {
            _taskExecutor.BeginExecute(() =>
            {
                // The index refers to the cached Users list as of the last refresh.
                _userManagementModbusInfo.DeleteUserIndex.StoreRegData(userIndex);

                // The name is used only for the log. An index beyond the cached list logs an empty
                // name, but the delete is still sent.
                var userName = (userIndex < _users.Count) ? _users[userIndex].UserName : string.Empty;
                try
                {
                    try
                    {
                        _registerCommHelper.WriteRegisters(new List<ModbusReg>()
                        {
                            _userManagementModbusInfo.DeleteUserCommand,
                            _userManagementModbusInfo.DeleteUserIndex
                        });
                        LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_DeleteUserSucceeded, userName));
                    }
                    catch (ModbusException)
                    {
                        throw new UserManagementException(Properties.Resources.Exception_FailToDeleteUser);
                    }
                }
                catch (Exception)
                {
                    LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_DeleteUserFailed, userName));
                    throw;
                }
            }, (sender, args) =>
            {
                NotifyDeleteUserCompleted(args);
            });
        }

        /// <summary>判断某种类型的用户是否可编辑</summary>
        public override bool IsUserEditable(string userName)
        {
            // A name listed in ReadOnlyUsers is not editable; any other name is, including unknown
            // ones.
            return !_userManagementModbusInfo.ReadOnlyUsers.Contains(userName);
        }

        /// <summary>
        /// 判断某种类型的用户是否可增加
        /// </summary>
        public override bool CanAddUser()
        {
            // Uses the same cached count and limit as the check in BeginAddUser.
            return _users.Count < _userManagementModbusInfo.MaxUserCount;
        }

        /// <summary>
        /// 修改当前通讯用户的密码
        /// </summary>
        /// <param name="originalPassword">原始密码</param>
        /// <param name="newPassword">新设置的密码</param>
        /// <remarks>操作完成触发<see cref="UserManagementService.ModifyPasswordCompleted" /></remarks>
        public override void BeginModifyCurrentUserPassword(string originalPassword, string newPassword)
        {
            _taskExecutor.BeginExecute(() =>
            {
                // Validation runs before the try block, so a rejected password ends the task
                // without a failure log entry.
                ValidatePassword(originalPassword, newPassword);
                _userManagementModbusInfo.NewPassword.StoreString(newPassword, Encoding.ASCII);

                try
                {
                    try
                    {
                        _registerCommHelper.WriteRegisters(new List<ModbusReg>()
                        {
                            _userManagementModbusInfo.ModifyPasswordCommand,
                            _userManagementModbusInfo.NewPassword
                        });
                        // The cache is updated only after the write succeeds, so the next change
                        // must give this new password as the original.
                        _userOriginalPassword = newPassword;

                        LogMangerService.WriteOperateLog(Properties.Resources.Log_ModifyPasswordSucceeded);
                    }
                    catch (ModbusException)
                    {
                        throw new UserManagementException(Properties.Resources.Exception_FailToModifyPassword);
                    }
                }
                catch (Exception)
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_ModifyPasswordFailed);
                    throw;
                }
            }, (sender, args) =>
            {
                NotifyModifyPasswordCompleted(args);
            });
        }

        private void ValidatePassword(string originalPassword, string newPassword)
        {
            // Checks run in this order and the first failure wins. Example: with the cached,
            // original and new passwords all empty, the second check fails first, so the error is
            // "same as original" rather than "empty".
            if (originalPassword != _userOriginalPassword)
            {
                throw new UserManagementException(Properties.Resources.Exception_Invalid_Original_Password);
            }
            if (newPassword == originalPassword)
            {
                throw new UserManagementException(Properties.Resources.Exception_Password_Same_As_Original);
            }
            if (string.IsNullOrWhiteSpace(newPassword))
            {
                throw new UserManagementException(Properties.Resources.Exception_Password_Can_Not_Be_Empty);
            }
        }
        #endregion
    }
}
