/*
 * Registers a mobile number by sending it a short code by SMS and then asking the user to type
 * that code back. The send handler fills the two public fields, and the save handler reads them,
 * so Receive Code must succeed before Save can match. The phone box accepts typed digits only and
 * blocks copy, cut and paste, so text can only enter through keystrokes that pass the digit
 * filter.
 */
using JallaTia.Classes;
using JallaTia.Properties;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using RestSharp.Extensions;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JallaTia.WpfClasses.WindowPage
{
    public partial class winSelectPhoneNumber : Window
    {
        /// <summary>
        /// The code that was last sent successfully. It stays null until a send returns a non-empty
        /// result.
        /// </summary>
        public String serialnumber;
        /// <summary>
        /// The number the code was sent to. This is the number that gets saved, even if the text
        /// box is edited afterwards.
        /// </summary>
        public String FirsPhoneNumberValid;
        public winSelectPhoneNumber()
        {
            InitializeComponent();
        }

        private void btnReceiveCode_Click(object sender, RoutedEventArgs e)
        {
            if (new NetworkClass().IsConnectNetwork() == true)
            {
                if (String.IsNullOrEmpty(txtPhoneNumber.Text))
                {
                    csGartevelMessageBox.Show("شماره تلفن همراه را وارد کنید", "", MessageBoxButton.OK);
                    return;
                }
                else
                {
                    // The code is the first 5 characters of a new GUID string, which are all hex
                    // digits, for example "3f9a1".
                    var SerialNumber = Guid.NewGuid().ToString().Substring(0, 5);
                    var result = new ConnectToApi().SendSms(" شماره سریال جهت ثبت شماره موبایل در بکاپ منیجر:   "+SerialNumber, txtPhoneNumber.Text, true);
                    // If the send returns an empty result, nothing is stored and no message is
                    // shown, so a later Save reports a code mismatch.
                    if (!String.IsNullOrEmpty(result))
                    {  
                      serialnumber = SerialNumber;
                      FirsPhoneNumberValid = txtPhoneNumber.Text;
                    }
                }
            }
            else
            {
                csGartevelMessageBox.Show(" .دستگاه شما به اینترنت متصل نیست، لطفا تنظیمات اینترنت را بررسی کنید ", "", MessageBoxButton.OK);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(txtRegistryCode.Text))
            {
                csGartevelMessageBox.Show(" .لطفا کد اعتبار سنجی را وارد نمایید ", "", MessageBoxButton.OK);
            }
            else
            {
                
                // The match ignores surrounding spaces and case, so " 3F9A1 " matches "3f9a1".
                if (serialnumber != null && txtRegistryCode.Text.ToLower().Trim().Equals(serialnumber.ToLower().Trim(), StringComparison.CurrentCultureIgnoreCase))
                {
                    new SmsClass().SaveOrEditSmsConfig(FirsPhoneNumberValid);
                    Close();
                }
                else
                {
                    csGartevelMessageBox.Show(" .کد وارد شده با کد ارسالی مغایرت دارد ", "", MessageBoxButton.OK);
                }
            }
        }

        private void txtPhoneNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        { 
            TextBox txt = sender as TextBox;
            // e.Text can hold more than one character, and the input is rejected if any character
            // is not a digit.
            var eIsNotNum = Regex.IsMatch(e.Text, @"[^0-9]+");
            if (eIsNotNum)
            {
                csGartevelMessageBox.Show("مقدار عددی وارد کنید", "", MessageBoxButton.OK);
            }
  
            e.Handled = eIsNotNum;
        }

        private void txtPhoneNumber_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents("", LogsDeveloperManagmentClass.Args(), null, 131);
                // Handling these commands stops pasted or cut text from getting past the digit
                // filter.
                if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
                    e.Handled = true;
            }
            catch (Exception ex)
            { Services.ClassExceptions.exception(ex, ""); }
        }

    }
}
