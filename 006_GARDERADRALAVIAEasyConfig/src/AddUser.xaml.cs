/*
 * A modal dialog that collects a new user's name, password and role for one support package and
 * hands them back through User. The caller reads User once the dialog closes with DialogResult
 * true. The constructor stores the management service, package id and the caller's role and name
 * lists, then InitControl fills the role list and wires both buttons. Confirm runs ValidateInput,
 * which checks four things in order: the name is not blank, the name is not already taken, the
 * password is not blank, and the package accepts the password. The first failed check shows a
 * message and keeps the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Interaction logic for AddUser.xaml
    /// </summary>
    public partial class AddUser : Window
    {
        private readonly ISupportPackageUserManagement _supportPackageUserManagement;
        private readonly string _packageId;
        private readonly AddUserInfo _addUserInfo;
        public UserInfo User { get; private set; }

        public AddUser(Window owner, ISupportPackageUserManagement userManagement, string packageId, AddUserInfo info)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _supportPackageUserManagement = userManagement;
            _packageId = packageId;
            _addUserInfo = info;
            User = new UserInfo();
            InitControl();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        private void InitControl()
        {
            // Role names are listed in the same order as Roles, so a combo index is also an index
            // into Roles. Roles must not be null here.
            RoleComboBox.ItemsSource = _addUserInfo.Roles.ConvertAll(r => r.RoleName);

            if (RoleComboBox.HasItems)
            {
                // Preselects the first role so Confirm works even if the user never touches the
                // combo box.
                RoleComboBox.SelectedIndex = 0;
            }

            ConfirmButton.Click += ConfirmButtonOnClick;
            CancelButton.Click += CancelButtonOnClick;
        }

        private void ConfirmButtonOnClick(object sender, RoutedEventArgs args)
        {
            if (ValidateInput() && RoleComboBox.SelectedIndex >= 0)
            {
                User.UserName = NameTextBox.Text;
                User.Password = PasswordTextBox.Text;
                // Relies on that index alignment. With an empty Roles list SelectedIndex is -1 and
                // confirm does nothing.
                User.RoleId = _addUserInfo.Roles[RoleComboBox.SelectedIndex].RoleId;
                // Setting DialogResult to true is what tells the caller that User has been filled
                // in.
                DialogResult = true;
                Close();
            }
        }

        private void CancelButtonOnClick(object sender, RoutedEventArgs args)
        {
            DialogResult = false;
            Close();
        }

        private bool ValidateInput()
        {
            if (string.IsNullOrWhiteSpace(NameTextBox.Text))
            {
                PromptForError(Properties.Resources.AddUser_Name_Can_Not_Be_Empty);
                return false;
            }

            // List<string>.Contains is an exact, case-sensitive match on the untrimmed text, so
            // "Bob" or " bob" will pass when "bob" already exists.
            if (_addUserInfo.UserNames.Contains(NameTextBox.Text))
            {
                PromptForError(Properties.Resources.AddUser_Name_Already_Exists);
                return false;
            }

            if (string.IsNullOrWhiteSpace(PasswordTextBox.Text))
            {
                PromptForError(Properties.Resources.AddUser_Password_Can_Not_Be_Empty);
                return false;
            }

            // The password rule is not checked here; the package identified by _packageId decides
            // through the management service.
            if (!_supportPackageUserManagement.ValidatePassword(_packageId, PasswordTextBox.Text))
            {
                PromptForError(Properties.Resources.InvalidPassword);
                return false;
            }

            return true;
        }

        private void PromptForError(string error)
        {
            PromptService.ShowMessageBox(
                          Properties.Resources.Prompt_Info,
                          error,
                          MessageBoxButton.OK,
                          MessageImage.Information);
        }
    }

    /// <summary>
    /// The caller fills this in; Roles feeds the combo box and the role id lookup, and UserNames is
    /// used only for the duplicate-name check.
    /// </summary>
    public class AddUserInfo
    {
        public List<UserRoleInfo> Roles { get; set; }
        public List<string> UserNames { get; set; }
    }
}
