/*
 * A dialog that lists, adds and deletes the users of the connected device. The constructor builds
 * a UserManagementService for the device and maps role ids to names from its support package; on
 * load, it starts an asynchronous refresh. Every add, delete or refresh disables the Add button
 * and sets _isCommunicating, and each completion is marshaled to the UI thread. A successful add
 * or delete chains into another refresh, and only a refresh completion or an error re-enables the
 * button and clears the flag. Grid rows are reused in place, so each row's Index stays its
 * position plus one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Interaction logic for UserManagement.xaml
    /// </summary>
    public partial class UserManagement
    {
        public UserManagement()
        {
            InitializeComponent();
            ControlExtensionMethods.SetWindowStartLocationCenterOwner(this);

            // Both the user service and the package id come from the same connected device
            // returned here.
            var connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(null);
            _userManagementService=UserManagementService.BuildUserManagementService(connectedDevice.OnlineDevice);
            _userManagementService.RefreshUsersCompleted += OnRefreshUsersCompleted;
            _userManagementService.AddUserCompleted += OnAddUserCompleted;
            _userManagementService.DeleteUserCompleted += OnDeleteUserCompleted;

            _supportPackageUserManagement = BusinessInstanceCreator.Instance<ISupportPackageUserManagement>();
            _packageId = connectedDevice.OnlineDevice.ModelInfo.SupportPackageId;
            _roleDict=new Dictionary<int, string>();
            var roleInfos = _supportPackageUserManagement.QureyAllRoles(_packageId);
            // Role names are keyed by RoleId. Dictionary.Add throws if the package lists the same
            // id twice, and a user whose role id is missing makes RefreshUsersTable throw.
            for (var i = 0; i < roleInfos.Count; i++)
            {
                _roleDict.Add(roleInfos[i].RoleId,roleInfos[i].RoleName);
            }

            _users=new ObservableCollection<UserInfoViewModel>();

            InitControl();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            BeginRefreshUsers();
        }

        private void OnClosing(object sender, CancelEventArgs args)
        {
            // Closing is blocked while a refresh, add or delete is running, so a completion callback never lands
            // on a closed window.
            args.Cancel = _isCommunicating;
        }

        private void InitControl()
        {
            Loaded+=OnLoaded;
            Closing+=OnClosing;
            AddUserButton.Click+=AddUserButtonOnClick;
            UsersDataGrid.ItemsSource = _users;
        }

        private void AddUserButtonOnClick(object sender, RoutedEventArgs args)
        {
            if (!_userManagementService.CanAddUser())
            {
                PromptForError(Properties.Resources.Exception_User_Count_Reach_Upper_Limit);
                return;
            }

            var addUserInfo = new AddUserInfo();
            addUserInfo.Roles = QueryAddableRoles();
            // The user names from the service's current list are passed to the dialog together
            // with the roles still free.
            addUserInfo.UserNames = new List<string>();
            var users = _userManagementService.Users;
            for (var i = 0; i < users.Count; i++)
            {
                addUserInfo.UserNames.Add(users[i].UserName);
            }

            var addUser=new AddUser(this,_supportPackageUserManagement,_packageId,addUserInfo);
            var dialogResult = addUser.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true starts the add, while
            // false or null leaves everything unchanged.
            if (dialogResult!= null && (bool) dialogResult)
            {
                AddUserButton.IsEnabled = false;
                _isCommunicating = true;
                _userManagementService.BeginAddUser(addUser.User);
            }
        }

        /// <summary>
        /// Returns every role of the package except those held by a user that IsUserEditable
        /// reports as not editable. Example: with roles 1, 2 and 3 and a non-editable user holding
        /// role 1, roles 2 and 3 are returned; editable users do not block their role.
        /// </summary>
        private List<UserRoleInfo> QueryAddableRoles()
        {
            var enableRoleIds=new List<int>();
            var existedUsers = _userManagementService.Users;
            foreach (var existedUser in existedUsers)
            {
                if (!_userManagementService.IsUserEditable(existedUser.UserName))
                {
                    enableRoleIds.Add(existedUser.RoleId);
                }
            }

            var allRoles = _supportPackageUserManagement.QureyAllRoles(_packageId);
            var addableRoles=new List<UserRoleInfo>();
            for (var i = 0; i < allRoles.Count; i++)
            {
                if (!enableRoleIds.Contains(allRoles[i].RoleId))
                {
                    addableRoles.Add(allRoles[i]);
                }
            }
            return addableRoles;
        }

        private void BeginRefreshUsers()
        {
            // Disables adding and sets the busy flag before starting, so the Closing handler and
            // DeleteExecute treat the operation as running until a completion clears it.
            AddUserButton.IsEnabled = false;
            _isCommunicating = true;

            _userManagementService.BeginRefeshUsersInfo();
        }

        private void OnRefreshUsersCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // The completion may arrive off the UI thread, so state and grid changes go through
            // the dispatcher. The flag and button are restored before the error check, so a failed
            // refresh still unblocks the dialog and leaves the old rows in place.
            Dispatcher.Invoke(new Action(() =>
            {
                _isCommunicating = false;
                AddUserButton.IsEnabled = true;
                if (args.Error != null)
                {
                    PromptForError(args.Error.Message);
                    return;
                }
                RefreshUsersTable(_userManagementService.Users);
            }));
        }

        private void OnAddUserCompleted(object sender, AsyncCompletedEventArgs args)
        {
            HandleEditResultAndRefresh(args);
        }

        private void OnDeleteUserCompleted(object sender, AsyncCompletedEventArgs args)
        {
            HandleEditResultAndRefresh(args);
        }

        private void PromptForError(string error)
        {
            PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, error, MessageBoxButton.OK, MessageImage.Information);
        }

        private void RefreshUsersTable(IList<UserInfo> userInfos)
        {
            // Trims surplus rows from the end, then updates rows in place and appends new ones, so
            // existing rows keep their position and Index. Example: with 5 rows and 3 users, rows
            // 5 and 4 are removed and rows 1 to 3 are overwritten.
            while (_users.Count > userInfos.Count)
            {
                _users.RemoveAt(_users.Count-1);
            }

            for (var i = 0; i < userInfos.Count;i++ )
            {
                if(i<_users.Count)
                {
                    _users[i].Name = userInfos[i].UserName;
                    _users[i].Role = _roleDict[userInfos[i].RoleId];
                    _users[i].Password = userInfos[i].Password;
                }
                else
                {
                    var user=new UserInfoViewModel();
                    // Index is set only when a row is created at position i, which keeps Index
                    // equal to i + 1 because rows are only ever removed from the end.
                    user.Index = i + 1;
                    user.Name = userInfos[i].UserName;
                    user.Role=_roleDict[userInfos[i].RoleId];
                    user.Password=userInfos[i].Password;
                    // Each row gets its own delete command built on the two handlers below, which
                    // expect the row view model as their argument.
                    user.Delete=new DelegateCommand(DeleteExecute,CanDeleteExecute);
                    _users.Add(user);
                }
            }
        }

        private void HandleEditResultAndRefresh(AsyncCompletedEventArgs completedEventArgs)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // On failure the busy state is cleared here; on success it stays set, and the
                // chained refresh clears it when that refresh completes.
                if (completedEventArgs.Error != null)
                {
                    _isCommunicating = false;
                    AddUserButton.IsEnabled = true;
                    PromptForError(completedEventArgs.Error.Message);
                    return;
                }
                BeginRefreshUsers();
            }));
        }

        private bool CanDeleteExecute(object obj)
        {
            var user = obj as UserInfoViewModel;
            // Only users that the service reports as editable can be deleted; a null or non-row
            // argument disables the command.
            return user != null && _userManagementService.IsUserEditable(user.Name);
        }

        private void DeleteExecute(object obj)
        {
            var user = obj as UserInfoViewModel;
            // Deletion is ignored while another operation is running, and a null result from the
            // confirmation box is treated like Cancel.
            if (user != null && !_isCommunicating)
            {
                var confirmDeleteUser = PromptService.ShowMessageBox(this, Properties.Resources.Prompt_Warn, Properties.Resources.UserManagement_ConfirmDelete, MessageBoxButton.OKCancel, MessageImage.Warn);
                if (confirmDeleteUser == null || !confirmDeleteUser.Value)
                {
                    return;
                }

                AddUserButton.IsEnabled = false;
                _isCommunicating = true;
                // Row Index is one-based, so Index minus one is the user's position in the
                // service's list as last loaded into the grid.
                _userManagementService.BeginDeleteUser(user.Index-1);
            }
        }

        private readonly UserManagementService _userManagementService;
        private readonly ISupportPackageUserManagement _supportPackageUserManagement;
        private readonly string _packageId;

        private volatile bool _isCommunicating;

        private readonly Dictionary<int, string> _roleDict;

        private readonly ObservableCollection<UserInfoViewModel> _users;
    }
    /// <summary>
    /// 用户管理列表项视图模型
    /// </summary>
    public class UserInfoViewModel : BaseViewModel
    {
        public int Index
        {
            get { return _index; }
            set
            {
                // Each setter compares before assigning, so rewriting a row with identical data in
                // RefreshUsersTable raises no notification.
                if (_index != value)
                {
                    _index = value;
                    Notify("Index");
                }
            }
        }

        public string Role
        {
            get { return _role; }
            set
            {
                if (_role != value)
                {
                    _role = value;
                    Notify("Role");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    Notify("Password");
                }
            }
        }

        public System.Windows.Input.ICommand Delete
        {
            get;
            set;
        } 

        /// <summary>
        /// 刷新表格数据而不触发ValueChanged属性
        /// </summary>
        public override void RefreshView()
        {
            // Raises all four notifications even when values are unchanged, forcing bound cells to
            // re-read them.
            Notify("Index");
            Notify("Role");
            Notify("Name");
            Notify("Password");
        }

        private int _index;

        private string _role;
        private string _name;
        private string _password;
    }
}
