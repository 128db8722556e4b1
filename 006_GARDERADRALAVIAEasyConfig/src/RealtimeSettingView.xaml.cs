/*
 * Dialog that edits the realtime period. It loads the current value from OnlineConfigService into
 * a text box, and on confirm checks that the value is not blank and passes a
 * ContinuousNumberVerify set to 1–999999. Only then does it store the value back and close with
 * DialogResult true. A failed check shows a message box and leaves the dialog open. Cancel closes
 * with false and stores nothing.
 */
using System;
using System.Windows;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
	/// <summary>
	/// Interaction logic for RealtimeSettingView.xaml
	/// </summary>
	public partial class RealtimeSettingView
	{
        /// <summary>
        /// Checker configured once with Min 1 and Max 999999 and reused on every confirm.
        /// </summary>
        private readonly ContinuousNumberVerify _verifyMethod;

		public RealtimeSettingView()
		{
			this.InitializeComponent();

			this.SetWindowStartLocationCenterOwner();

            _verifyMethod = new ContinuousNumberVerify
            {
                Max = 999999,
                Min = 1
            };

		    ConfirmButton.Click += ConfirmButtonOnClick;
            CancelButton.Click += CancelButtonOnClick;

            // Prefilled with the stored value, so opening and confirming without edits writes back
            // the same text.
            PeriodTextBox.Text = OnlineConfigService.GetRealtimeParam();
		}

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        private void ConfirmButtonOnClick(object sender, RoutedEventArgs args)
        {
            // On invalid input the method returns before anything is stored or DialogResult is
            // set, so the user can correct the entry.
            if (!ValidateInput())
            {
                return;
            }

            OnlineConfigService.SetRealtimeParam(PeriodTextBox.Text);
            DialogResult = true;
            this.Close();
        }

        private void CancelButtonOnClick(object sender, RoutedEventArgs args)
        {
            DialogResult = false;
            this.Close();
        }


        private bool ValidateInput()
        {
            // The blank check comes first, so empty or whitespace input gets its own message and
            // never reaches the number checker.
            if (string.IsNullOrWhiteSpace(PeriodTextBox.Text))
            {
                PromptForError(Properties.Resources.AddUser_Name_Can_Not_Be_Empty);
                return false;
            }

            if (!_verifyMethod.CheckValidation(PeriodTextBox.Text))
            {
                PromptForError(Properties.Resources.AddUser_Name_Already_Exists);
                return false;
            }

            return true;
        }

        private void PromptForError(string error)
        {
            PromptService.ShowMessageBox(
                Properties.Resources.Prompt_Info,
                error, MessageBoxButton.OK, MessageImage.Information);
        }
    }
}
