/*
 * Asks for a user name and password and reports through the public Completed flag whether the user
 * confirmed with both fields filled. The caller reads Completed, and the text boxes, after the
 * window closes.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using System;
using System.Windows;

namespace JallaTia.WpfClasses.WindowPage.fld_WinCredentialManagement
{
    /// <summary>
    /// Interaction logic for winCredentialManagement.xaml
    /// </summary>
    public partial class WinCredentialManagement : Window
    {
        /// <summary>
        /// False until Save passes its empty-field check. Cancel, or closing the window any other
        /// way, leaves it false.
        /// </summary>
        public bool Completed;

        public WinCredentialManagement()
        {
            Completed = false;
            InitializeComponent();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(txtUserName.Text) || String.IsNullOrEmpty(txtPassword.Text))
            {
                csGartevelMessageBox.Show("لطفا نام کاربری و رمز عبور را وارد نمایید", "", MessageBoxButton.OK);
            }
            else
            {
                Close();
                Completed = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Completed = false;
            Close();
        }
    }
}
