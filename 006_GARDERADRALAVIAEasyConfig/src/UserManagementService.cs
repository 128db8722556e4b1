/*
 * Abstract base for device user management. Subclasses supply the user list and the asynchronous
 * Begin operations, and report completion through the protected Notify methods, which raise the
 * matching events. BuildUserManagementService picks the implementation from the device's
 * communication type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示用户管理服务的基类
    /// </summary>
    /// <remarks>
    /// <para>如果是多线程调用用户管理服务的读写接口，容易导致已经获得的用户列表已经过期，请注意处理方式</para>
    /// </remarks>
    public abstract class UserManagementService
    {
        /// <summary>
        /// 当前已获取的用户列表
        /// </summary>
        public abstract IList<UserInfo> Users { get; }

        /// <summary>
        /// 开始获取装置中定义的用户信息数据
        /// </summary>
        /// <remarks>操作完成触发<see cref="RefreshUsersCompleted"/></remarks>
        public abstract void BeginRefeshUsersInfo();

        /// <summary>
        /// 开始创建一个指定用户
        /// </summary>
        /// <param name="user">新用户信息</param>
        /// <remarks>操作完成触发<see cref="AddUserCompleted"/></remarks>
        public abstract void BeginAddUser(UserInfo user);

        /// <summary>
        /// 开始删除用户
        /// </summary>
        /// <param name="userIndex">待删除用户的索引（ <see cref="Users"/>基于0的索引）</param>
        /// <remarks>操作完成触发<see cref="DeleteUserCompleted"/></remarks>
        public abstract void BeginDeleteUser(int userIndex);

        /// <summary>判断某种类型的用户是否可编辑</summary>
        public abstract bool IsUserEditable(string userName);

        /// <summary>判断某种类型的用户是否可增加</summary>
        public abstract bool CanAddUser();

        /// <summary>
        /// 修改当前通讯用户的密码
        /// </summary>
        /// <param name="originalPassword">原始密码</param>
        /// <param name="newPassword">新设置的密码</param>
        /// <remarks>操作完成触发<see cref="ModifyPasswordCompleted"/></remarks>
        public abstract void BeginModifyCurrentUserPassword(string originalPassword, string newPassword);

        /// <summary>
        /// 构建用户管理服务
        /// </summary>
        /// <param name="device">当前联机设备</param>
        /// <returns><see cref="UserManagementService"/>的实例</returns>
        public static UserManagementService BuildUserManagementService(OnlineDevice device)
        {
            // Only QualatiaRtu has an implementation here; any other type returns null, so callers
            // must check the result before using it.
            CommType type = device.Device.DevCommService.CommunicationType;
            switch (type)
            {
                case CommType.QualatiaRtu:
                    return new QualatiaUserManagementService(device);
                default:
                    return null;
            }
        }


        /// <summary>完成获取装置中定义的用户信息后触发的事件</summary>
        public event EventHandler<AsyncCompletedEventArgs> RefreshUsersCompleted;

        /// <summary>完成增加用户后触发的事件</summary>
        public event EventHandler<AsyncCompletedEventArgs> AddUserCompleted;

        /// <summary>完成删除用户后触发的事件</summary>
        public event EventHandler<AsyncCompletedEventArgs> DeleteUserCompleted;

        /// <summary>完成修改当前通讯用户的密码后触发的事件</summary>
        public event EventHandler<AsyncCompletedEventArgs> ModifyPasswordCompleted;

        /// <summary>触发<see cref="RefreshUsersCompleted" /> 事件</summary>
        /// <param name="args">事件的元数据</param>
        protected void NotifyRefeshUsersCompleted(AsyncCompletedEventArgs args)
        {
            // The event's delegate is passed as it stands, which is null when nobody has
            // subscribed, and EventNotifier does the invoking with this service as the first
            // argument.
            EventNotifier.NotifyEvent(this, RefreshUsersCompleted, args);
        }

        /// <summary>触发<see cref="AddUserCompleted" /> 事件</summary>
        /// <param name="args">事件的元数据</param>
        protected void NotifyAddUserCompleted(AsyncCompletedEventArgs args)
        {
            // QualatiaUserManagementService calls this from the completion callback of
            // BeginAddUser, whether the add succeeded or failed.
            EventNotifier.NotifyEvent(this, AddUserCompleted, args);
        }

        /// <summary>触发<see cref="DeleteUserCompleted" /> 事件</summary>
        /// <param name="args">事件的元数据</param>
        protected void NotifyDeleteUserCompleted(AsyncCompletedEventArgs args)
        {
            // Called from the completion callback of BeginDeleteUser in
            // QualatiaUserManagementService.
            EventNotifier.NotifyEvent(this, DeleteUserCompleted, args);
        }

        /// <summary>触发<see cref="ModifyPasswordCompleted" /> 事件</summary>
        /// <param name="args">事件的元数据</param>
        protected void NotifyModifyPasswordCompleted(AsyncCompletedEventArgs args)
        {
            // Called from the completion callback of BeginModifyCurrentUserPassword, which also
            // runs after validation failures.
            EventNotifier.NotifyEvent(this, ModifyPasswordCompleted, args);
        }
    }
}
