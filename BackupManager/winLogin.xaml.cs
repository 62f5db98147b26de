/*
 * Logs a user in against the licence API and, on success, fills ConstantVariable and opens
 * MainWindow. The constructor pre-fills the e-mail from the stored user row when Remember me was
 * set. btnLogin_Click accepts result code 1 by fetching the account header, saving the user row
 * and sending the machine identifier. It accepts code 5 only when IsOfflineLicenceValid holds and
 * the stored row has the same e-mail, ignoring case. Any other outcome shows a message and keeps
 * the window open.
 */
using System;
using System.IO;
using System.Windows;
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using JallaTia.WpfClasses.UserControls.fld_Backup;

namespace BackupManager
{
    /// <summary>
    /// The program's start: lets in the user whose e-mail the licence check accepts, then opens MainWindow.
    /// </summary>
    public partial class winLogin : Window
    {
        public winLogin()
        {
            InitializeComponent();
            // GetUserInfo yields the first stored user row, or null when there is none or reading
            // failed.
            UserModel user = new DatabaseServices().GetUserInfo();
            if (user != null && user.RememberMe)
            {
                txbEmail.Text = user.Email;
                chkRememberMe.IsChecked = true;
            }
        }

        /// <summary>
        /// The version and the number of tasks that a role gives: 1 gold, 4 silver, any other bronze.
        /// </summary>
        public static void SetVersion(int roleId)
        {
            // Exactly one flag ends true, and TaskCount follows from it: roleId 4 gives
            // SilverVersion and 5 tasks, while roleId 7 gives FreeVersion and 1 task.
            ConstantVariable.GoldVersion = roleId == 1;
            ConstantVariable.SilverVersion = roleId == 4;
            ConstantVariable.FreeVersion = !ConstantVariable.GoldVersion && !ConstantVariable.SilverVersion;
            ConstantVariable.TaskCount = ConstantVariable.GoldVersion ? 10 : ConstantVariable.SilverVersion ? 5 : 1;
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string email = txbEmail.Text.Trim();
                // The text is trimmed first, so an e-mail made only of spaces is treated as empty.
                if (email == "")
                {
                    csGartevelMessageBox.Show(" .لطفا پست الکترونیکی خود را وارد کنید");
                    return;
                }

                int checkValue = new ConnectToApi().CheckValidateEmail(email, true);
                UserModel user;
                if (checkValue == 1)
                {
                    ConstantVariable.Email = email;
                    BackupUserHeaderViewModel header = ucBackupList.LoadHeader();
                    if (header == null)
                    {
                        csGartevelMessageBox.Show(" .اطلاعات حساب کاربری از سرور دریافت نشد");
                        return;
                    }
                    // The saved row, with the Remember me choice, is what a later offline login
                    // compares against and what the constructor pre-fills from.
                    new DatabaseServices().SaveUserDetail((int)header.UserId, header.FullName, email, header.RoleId, header.RoleTitle,
                        header.ExpireDate, chkRememberMe.IsChecked.GetValueOrDefault());
                    user = new UserModel { UserId = header.UserId, Email = email, RoleId = header.RoleId };
                }
                else if (checkValue == 5 && IsOfflineLicenceValid() && new DatabaseServices().GetUserInfo() is UserModel stored
                         && string.Equals(stored.Email, email, StringComparison.OrdinalIgnoreCase))
                {
                    user = stored;
                }
                else
                {
                    // Codes 2, 3 and 4 each get their own message. Every other code, including 5
                    // when the offline checks fail, gets the last one.
                    csGartevelMessageBox.Show(checkValue == 2 ? "ایمیل فعال نیست"
                        : checkValue == 3 ? "تاریخ اعتبار ایمیل به پایان رسیده است"
                        : checkValue == 4 ? "ایمیل مجاز به استفاده از نرم افزار نیست"
                        : "جهت اعتبار سنجی ایمیل سیستم به اینترنت دسترسی نداشت");
                    return;
                }

                ConstantVariable.Email = user.Email;
                ConstantVariable.UserID = user.UserId.ToString();
                // The machine identifier, the MAC address followed directly by the disk serial, is
                // sent only after an online check.
                if (checkValue == 1)
                {
                    var enableApp = new EnableAppClass();
                    enableApp.SendMACIdToServer(ConstantVariable.UserID, enableApp.GetMACAddressFromCurrentPC() + enableApp.GetHardSerialNumber());
                }
                SetVersion(user.RoleId);
                new MainWindow().Show();
                Close();
            }
            catch (Exception ex)
            {
                // Any failure, whether from the API, the database or cfg.dll, is logged and shown,
                // and the window stays open.
                ClassExceptions.exception(ex);
                csGartevelMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Offline, the expiry that the last online check wrote to cfg.dll, as ucJobs.RunNow reads it.
        /// </summary>
        private static bool IsOfflineLicenceValid()
        {
            // The first line must hold a tick count. A missing file gives false, but an empty file
            // or a non-numeric line throws, which btnLogin_Click then reports.
            return File.Exists(@"C:\BackupService\cfg.dll")
                   && DateTime.Now.Ticks <= long.Parse(File.ReadAllLines(@"C:\BackupService\cfg.dll")[0]);
        }
    }
}
