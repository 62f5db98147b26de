/*
 * Collects a server name, user name and password and checks them through
 * ConnectToServerClass.IsValidServer. Accepted values are exposed through UserName, Pass and
 * ServerName for the caller to read after the window closes. The test button only reports the
 * result of the check in a message box. The save button copies the values into the properties and
 * closes the window only when the check passes.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using System;
using System.Windows;
using System.Windows.Controls;
using JallaTia.WpfClasses.Services;

namespace JallaTia.WpfClasses.WindowPage.fld_WinConnentServer
{
    /// <summary>
    /// Interaction logic for winConnectToServer.xaml
    /// </summary>
    public partial class winConnectToServer : Window
    {
        /// <summary>
        /// Filled only after a successful check in btnSaveAndClose_Click. An empty string here
        /// means the last save attempt did not pass the check.
        /// </summary>
        public string UserName { get; set; }
        public string Pass { get; set; }
        public string ServerName { get; set; }
        public winConnectToServer()
        {
            InitializeComponent();
        }

        private void btnSaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            ConnectToServerClass ConnectToServer = new ConnectToServerClass();

            try
            {
                // Clears the credentials before validating, so a caller reading them after a
                // failed attempt does not see values from an earlier success. ServerName is not
                // cleared here.
                Pass = UserName = "";
                if (ConnectToServer.IsValidServer(txtServerName.Text, txtUserName.Text, txtPassword.Password))
                {
                    UserName = txtUserName.Text;
                    Pass = txtPassword.Password;
                    ServerName = txtServerName.Text;
                    // Closes only after all three properties are set, so the caller finds them
                    // filled once the window is gone.
                    Close();

                }
                else
                {
                    csGartevelMessageBox.Show(" .به سرور متصل نشدید", "", MessageBoxButton.OK);
                }
            }
            catch (Exception error)
            {
                Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception error)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation runs when at least one of the three fields has text. The hint message
                // is shown only when all three are empty.
                if (!string.IsNullOrEmpty(txtServerName.Text) || !string.IsNullOrEmpty(txtUserName.Text) || !string.IsNullOrEmpty(txtPassword.Password))
                {
                    ConnectToServerClass ConnectToServer = new ConnectToServerClass();
                    if (ConnectToServer.IsValidServer(txtServerName.Text, txtUserName.Text, txtPassword.Password))
                    {
                        csGartevelMessageBox.Show(" .اتصال موفقیت آمیز بود", "", MessageBoxButton.OK);
                    }
                    else
                    {
                        csGartevelMessageBox.Show(" .اتصال با شکست موجه شد", "", MessageBoxButton.OK);
                    }
                }
                else
                {
                    csGartevelMessageBox.Show(" .نام کاربری، نام سرور و پسورد را وارد کنید", "", MessageBoxButton.OK);
                }
            }
            catch (Exception error)
            {
                Services.ClassExceptions.exception(error, "");
            }
        }
    }
}
