/*
 * Runs a device session over register communication. BuildSessionManager decides whether the
 * device needs a login, LogIn fills the authority list that HasAuthority checks, and LogOut,
 * expiry and the command methods act on the same session registers. Without session registers,
 * LogIn grants every AuthorityOnDevice value, there is no timer and the command methods send
 * nothing. Otherwise each LogIn or ResetTimer restarts a one-shot countdown, and when it runs out
 * the authorities are cleared and SessionExpired is raised. _loggedIn ties LogOut to LogIn, so a
 * logout command follows only a sent login command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 与设备之间的会话：按支持包中的会话寄存器登录、注销、执行审计日志和配置导入导出命令，
    /// 登录后按设备返回的角色取得权限；无通讯的时间超过会话超时后触发SessionExpired
    /// </summary>
    public class SessionManager
    {
        private readonly CommService _commService;
        private readonly DeviceModelInfo _modelInfo;

        /// <summary>支持包中的会话寄存器；支持包未定义会话控制时为null</summary>
        private readonly SessionControlModbusInfo _sessionInfo;

        /// <summary>
        /// Null when there are no session registers or the timeout is zero or negative; ResetTimer
        /// and LogOut then skip it and the session never expires.
        /// </summary>
        private readonly Timer _sessionTimer;
        private IList<AuthorityOnDevice> _authorities;

        /// <summary>登录命令已发送；未登录（如连接失败）时注销不发送命令</summary>
        private bool _loggedIn;

        private SessionManager(CommService commService, DeviceModelInfo modelInfo, SessionControlModbusInfo sessionInfo)
        {
            _commService = commService;
            _modelInfo = modelInfo;
            _sessionInfo = sessionInfo;
            _authorities = new List<AuthorityOnDevice>();

            if (_sessionInfo != null && _sessionInfo.SessionTimeoutMinutes > 0)
            {
                // AutoReset false makes the timer fire once per Start; a timeout of 5 minutes
                // gives 300000 ms. Elapsed is raised on a thread pool thread, not the UI thread.
                _sessionTimer = new Timer(TimeSpan.FromMinutes(_sessionInfo.SessionTimeoutMinutes).TotalMilliseconds) { AutoReset = false };
                _sessionTimer.Elapsed += (sender, args) => OnSessionExpired();
            }
        }

        /// <summary>会话超时</summary>
        public event EventHandler SessionExpired;

        /// <summary>
        /// 为设备创建会话。设备没有寄存器通讯服务（如DL/T 645设备）或支持包未定义登录命令时，
        /// 会话不需要登录，拥有全部权限
        /// </summary>
        public static SessionManager BuildSessionManager(CommService commService, DeviceModelInfo modelInfo)
        {
            SessionControlModbusInfo sessionInfo = null;
            if (commService.RegCommService != null)
            {
                var sessionControl = BusinessInstanceCreator.Instance<ISupportPackageSessionControl>();
                var info = sessionControl.QuerySessionControlModbusInfo(modelInfo.SupportPackageId);
                // A package without a login command leaves sessionInfo null, so the session acts
                // as if no login is needed.
                if (info.LogInCommand != null)
                {
                    sessionInfo = info;
                }
            }
            return new SessionManager(commService, modelInfo, sessionInfo);
        }

        /// <summary>
        /// 登录：发送登录命令，读取设备返回的用户角色并取得该角色的权限，然后开始计时
        /// </summary>
        public void LogIn()
        {
            if (_sessionInfo == null)
            {
                // With no session registers, the session holds every value of AuthorityOnDevice
                // and involves no command or timer.
                _authorities = Enum.GetValues(typeof(AuthorityOnDevice)).Cast<AuthorityOnDevice>().ToList();
                return;
            }

            _commService.RegCommService.WriteRegisters(_sessionInfo.LogInCommand);
            // Set right after the login write and before the role read, so a failure in the read
            // still leads LogOut to send the logout command.
            _loggedIn = true;

            // Authorities start empty and stay empty if the package defines no role register or
            // the device returns no data.
            _authorities = new List<AuthorityOnDevice>();
            if (_sessionInfo.LogInUserAuthority != null)
            {
                _commService.RegCommService.ReadRegisters(_sessionInfo.LogInUserAuthority);
                if (_sessionInfo.LogInUserAuthority.Data.Count > 0)
                {
                    // The first register read is the role id, and the authorities for that role
                    // come from the support package, not from the device.
                    int roleId = _sessionInfo.LogInUserAuthority.Data[0];
                    _authorities = BusinessInstanceCreator.Instance<ISupportPackageSessionControl>()
                                                          .QueryAuthorityOnDevicesByRoleId(_modelInfo.SupportPackageId, roleId);
                }
            }

            ResetTimer();
        }

        /// <summary>
        /// 注销：停止计时，已登录时发送注销命令，此后没有任何权限
        /// </summary>
        public void LogOut()
        {
            if (_sessionTimer != null)
            {
                _sessionTimer.Stop();
            }
            // Cleared even for sessions without registers, so after LogOut HasAuthority returns
            // false for every authority.
            _authorities = new List<AuthorityOnDevice>();

            if (_sessionInfo != null && _loggedIn)
            {
                // Reset before the write, so a logout that throws is not retried by a later
                // LogOut.
                _loggedIn = false;
                // Callers log out on their failure paths too, before stopping the link and reporting
                // completion: a device that no longer answers does not stop them.
                try
                {
                    WriteCommand(_sessionInfo.LogOut);
                }
                catch (Exception ex)
                {
                    GARDERA.ZENRIREX.Framework.LoggingService.Warn(ex.Message);
                }
            }
        }

        /// <summary>
        /// 重新开始会话超时的计时
        /// </summary>
        public void ResetTimer()
        {
            if (_sessionTimer != null)
            {
                _sessionTimer.Stop();
                _sessionTimer.Start();
            }
        }

        /// <summary>当前会话是否拥有该权限</summary>
        public bool HasAuthority(AuthorityOnDevice authority)
        {
            return _authorities.Contains(authority);
        }

        /// <summary>通知设备开始导入配置</summary>
        public void ImportConfig()
        {
            if (_sessionInfo != null)
            {
                WriteCommand(_sessionInfo.Importconfig);
            }
        }

        /// <summary>通知设备开始导出配置</summary>
        public void ExportConfig()
        {
            if (_sessionInfo != null)
            {
                WriteCommand(_sessionInfo.ExportConfig);
            }
        }

        /// <summary>通知设备导出审计日志</summary>
        public void ExportAuditLog()
        {
            if (_sessionInfo != null)
            {
                WriteCommand(_sessionInfo.ExportAuditLog);
            }
        }

        private void WriteCommand(ModbusReg commandReg)
        {
            // A command the support package does not define is not sent.
            if (commandReg != null)
            {
                _commService.RegCommService.WriteRegisters(commandReg);
            }
        }

        private void OnSessionExpired()
        {
            // Runs on the timer's thread, and clearing first means HasAuthority fails after expiry
            // even before handlers run.
            _authorities = new List<AuthorityOnDevice>();
            // Copying the handler to a local keeps an unsubscribe on another thread, between the
            // check and the call, from causing a null reference.
            var handler = SessionExpired;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
