/*
 * Lets the user pick where results are sent (server, email, Telegram, SMS) and copies each
 * accepted choice into a public Send* flag. The constructor hides options by the global
 * ConstantVariable switches and by the edition flags it receives, and stores the free-edition flag
 * that later handlers read. Each Checked handler tests its precondition (network, edition, stored
 * email settings or Telegram connection) and either sets the matching flag or unchecks the box and
 * shows a message. SMS depends on server: it can only be checked while the server box is checked,
 * and unchecking server also clears SMS.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JallaTia.WpfClasses.UserControls
{
    /// <summary>
    /// Interaction logic for ucSelectedDBInstance.xaml
    /// </summary>
    public partial class ucSelectedDBInstance : UserControl
    {
        bool _FreeVersion = false;
        bool _GoldVersion = false;
        bool _SilverVersion = false;
        public bool IsInistalState = true;
        public bool SendServer = false;
        public bool SendEmail = false;
        public bool SendSMS = false;
        public bool SendTelegram = false;
        /// <summary>
        /// Hiding is cumulative: the global switches run first and the edition checks only add to
        /// them. A free edition hides all three remote options, and a silver edition that is not
        /// free hides only server. The SMS box is never hidden here.
        /// </summary>
        public ucSelectedDBInstance(bool freeVersion, bool IsGoldVersion , bool IsSilverVersion)
        {
            InitializeComponent();
            if (ConstantVariable.TurnServerOff)
                chkSendToserver.Visibility = Visibility.Collapsed;
            if (ConstantVariable.TurnEmailOff)
                chkSendToEmail.Visibility = Visibility.Collapsed;
            if (ConstantVariable.TurnTelegramOff)
                chkSendToTelegram.Visibility = Visibility.Collapsed;
            if (freeVersion)
            {
                chkSendToserver.Visibility = Visibility.Collapsed;
                chkSendToEmail.Visibility = Visibility.Collapsed;
                chkSendToTelegram.Visibility = Visibility.Collapsed;
            }
            else if (IsSilverVersion)
            {
                chkSendToserver.Visibility = Visibility.Collapsed;
            }
            // Only _FreeVersion is read by the handlers below; the other two flags are only stored
            // here.
            this._FreeVersion = freeVersion;
            this._GoldVersion = IsGoldVersion;
            this._SilverVersion = IsSilverVersion;
        }

        private void chkSendToserver_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                // The network check comes first, so with no connection the box is unchecked before
                // any edition check runs.
                if (new NetworkClass().IsConnectNetwork() == false)
                {
                    chkSendToserver.IsChecked = false;
                    csGartevelMessageBox.Show(" .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید "); return;
                }
                else
                {
                    if (_FreeVersion)
                    {
                        csGartevelMessageBox.Show("انتقال به سرور در نسخه برنزی ممکن نیست"); return;
                    }
                    else if(!ConstantVariable.GoldVersion)
                    {
                        csGartevelMessageBox.Show("انتقال به سرور در نسخه نقره ای ممکن نیست"); return;
                    }
                    else
                    {
                        // The box is already checked inside its own Checked handler, so this
                        // assignment leaves its value unchanged and only SendServer changes.
                        chkSendToserver.IsChecked = true;
                        SendServer = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void chkSendToserver_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                // SMS is cleared here too, which keeps the rule that SMS is only on while server
                // is on.
                chkSendToserver.IsChecked = false;
                SendServer = false;
                chkSendSMS.IsChecked = false;
                SendSMS = false;
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void chkSendToTelegram_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (new NetworkClass().IsConnectNetwork() == false)
                {
                    chkSendToTelegram.IsChecked = false;
                    SendTelegram = false;
                    csGartevelMessageBox.Show(" .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید "); return;
                }
                else
                {
                    // The Telegram connection is tested before the edition check, so this call
                    // runs even for a free edition that is then refused.
                    bool result = new ConnectionTelegram().IsConnectTelegram();

                    if (_FreeVersion)
                    {
                        chkSendToTelegram.IsChecked = false;
                        SendTelegram = false;
                        csGartevelMessageBox.Show("انتقال به تلگرام در نسخه برنزی ممکن نیست");
                    }
                    else if (result == false)
                    {
                        chkSendToTelegram.IsChecked = false;
                        SendTelegram = false;
                        csGartevelMessageBox.Show(" .ابتدا از منوی تنظیمات،به تلگرام متصل شوید");
                    }
                    else if (result)
                    {
                        chkSendToTelegram.IsChecked = true;
                        SendTelegram = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void chkSendToTelegram_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                // For a free edition this shows a message and returns without clearing
                // SendTelegram.
                if (_FreeVersion)
                {
                    csGartevelMessageBox.Show(" .ابتدا از منوی تنظیمات،به تلگرام متصل شوید");
                    return;
                }
                else
                {
                    chkSendToTelegram.IsChecked = false;
                    SendTelegram = false;
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void chkSendToEmail_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args());
                if (new NetworkClass().IsConnectNetwork() == false)
                {
                    chkSendToEmail.IsChecked = false;
                    csGartevelMessageBox.Show(" دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید "); return;
                }
                else
                {
                    if (_FreeVersion)
                    {
                        chkSendToEmail.IsChecked = false;
                        csGartevelMessageBox.Show("انتقال به ایمیل در نسخه برنزی ممکن نیست"); return;
                    }
                    else if( new EmailClass().LoadConfig() == null)
                    {
                        chkSendToEmail.IsChecked = false;
                         csGartevelMessageBox.Show(" ابتدا از منوی تنظیمات، ایمیل خود را وارد کنید");
                         return;
                    }
                    else
                    {
                        chkSendToEmail.IsChecked = true;
                        SendEmail = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void chkSendToEmail_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                chkSendToEmail.IsChecked = false;
                SendEmail = false;
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void chkSendSMS_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only an explicit false blocks SMS; a null (indeterminate) IsChecked on the
                // server box falls through to the else branch and enables SMS.
                if (chkSendToserver.IsChecked == false)
                {
                    csGartevelMessageBox.Show(" جهت ارسال پیامک باید تیک ارسال به سرور حتما زده شده باشد "); chkSendSMS.IsChecked = false; return;
                }
                else
                {
                    chkSendSMS.IsChecked = true;
                    SendSMS = true;
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void chkSendSMS_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                chkSendSMS.IsChecked = false;
                SendSMS = false;
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }
    }
}
