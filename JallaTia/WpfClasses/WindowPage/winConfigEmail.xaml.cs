/*
 * Edits the saved email settings: the user enters the part of the sender address before the domain
 * and a password, and the address is rebuilt by joining that text with the EmailSecondPart text.
 * Check and Save both validate the address and send a test message to it through
 * Services.EmailClass. Save stores the settings only after that test send reports success. Each
 * handler creates its own EmailClass, so no state is kept between clicks beyond the controls.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winConfigEmail.xaml
    /// </summary>
    public partial class winConfigEmail : Window
    {
        public winConfigEmail()
        {
            InitializeComponent();
            LoadWindow();
        }

        private void btnCheckValidation_Click(object sender, RoutedEventArgs e)
        {
            // The sender is also the recipient: the rebuilt address goes into both of the first
            // two arguments of the send call, so a successful test means the account can send mail
            // to itself.
            Services.EmailClass emailClass = new Services.EmailClass();
            string SenderAddress = txbYourEmail.Text + EmailSecondPart.Text;
            bool isValid = emailClass.IsValid(SenderAddress);
            if (isValid)
            {

                // Only the boolean result is used. A false result gives one message covering both
                // a wrong address and a wrong password.
                bool isSent = emailClass.AllowLessSecureGmail(SenderAddress, SenderAddress, "GartevelBackupManager", "Check Valid Email Config From BackupManager Application.", txbPassword.Password);
                if (isSent)
                {
                    csGartevelMessageBox.Show(" .ایمیل اعتبارسنجی با موفقیت ارسال شد", "", MessageBoxButton.OK);
                }
                else
                {
                    csGartevelMessageBox.Show("ارسال با شکست مواجه شد.آدرس  و کلمه عبور را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            else
            {
                MessageBox.Show("آدرس یکی از ایمیل ها درست نیست");
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Services.EmailClass emailClass = new Services.EmailClass();
            string SenderAddress = txbYourEmail.Text + EmailSecondPart.Text;
            bool isValid = emailClass.IsValid(SenderAddress);
            if (isValid)
            {

                // Save repeats the full test send before storing, so settings that cannot send are
                // never written.
                bool isSent = emailClass.AllowLessSecureGmail(SenderAddress, SenderAddress, "BackupManager", "Check Valid Email Config From BackupManager Application.", txbPassword.Password);
                if (isSent)
                {
                    // After saving, the window closes and the saved values are not reloaded.
                    emailClass.SaveOrEditConfig(txbPassword.Password, SenderAddress, SenderAddress);
                    csGartevelMessageBox.Show(" .ذخیره سازی موفقیت آمیز بود", "", MessageBoxButton.OK);
                    Close();
                }
                else
                {
                    csGartevelMessageBox.Show("ذخیره با شکست مواجه شد.آدرس  ، کلمه عبور و مقصد را بررسی کنید ", "", MessageBoxButton.OK);
                }
            }
            else
            {
                csGartevelMessageBox.Show("آدرس یکی از ایمیل ها درست نیست", "", MessageBoxButton.OK);
            }
        }

        public void LoadWindow()
        {
            try
            {
                Services.EmailClass emailClass = new Services.EmailClass();
                // A null result means nothing has been saved yet, so the fields keep their
                // designer defaults.
                var configmail = emailClass.LoadConfig();
                if (configmail == null) { return; }
                string[] addressParts = configmail.SenderAddress.Split('@');
                txbYourEmail.Text = addressParts[0];
                txbPassword.Password = configmail.Password;
            }
            catch (Exception ex)
            {

                Services.ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {

            // The fields are cleared before RemoveConfig runs, so they stay empty even if the
            // removal fails.
            txbYourEmail.Text = "";
            txbPassword.Password = "";
            Services.EmailClass emailClass = new Services.EmailClass();
            emailClass.RemoveConfig();
        }

        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            csGartevelMessageBox.Show(txbPassword.Password, "", MessageBoxButton.OK);
        }
    }
}
