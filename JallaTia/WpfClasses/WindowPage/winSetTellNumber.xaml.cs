/*
 * Shows the stored Telegram phone number in a local form and limits the number box to typed
 * digits, with copy, cut and paste blocked. Errors from loading or filtering are logged through
 * ClassExceptions and do not reach the user.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winSetTellNumber.xaml
    /// </summary>
    public partial class winSetTellNumber : Window
    {
        public winSetTellNumber()
        {
            InitializeComponent();
            try
            {
                var telegramConfig = new TelegramDbConfig().LoadConfig();
                if(telegramConfig!=null)
                {
                    // An international "0098" prefix is replaced with a single "0". For example,
                    // "00989121234567" becomes "09121234567". Any other number is shown as stored.
                    if(telegramConfig.PhoneNumber.StartsWith("0098"))
                    {
                        txbSelectTellNumber.Text = "0" + telegramConfig.PhoneNumber.Substring(4);
                    }
                    else
                    {
                        txbSelectTellNumber.Text = telegramConfig.PhoneNumber;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // This also catches a null PhoneNumber, which makes StartsWith throw. In that case
                // the box stays empty.
                Services.ClassExceptions.exception(ex, "");
            }
          
        }  

        private void txbSelectTellNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // This log call runs on every keystroke, before the digit check.
                Services.LogsDeveloperManagmentClass.CreateLogEvents("", Services.LogsDeveloperManagmentClass.Args());
                Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
                // Setting Handled to true drops the input. Any non-digit character in e.Text
                // causes a rejection, and no message is shown.
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex, "");
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
        }

        private void txbSelectTellNumber_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {

            try
            {
                Services.LogsDeveloperManagmentClass.CreateLogEvents("", Services.LogsDeveloperManagmentClass.Args());
                // Blocking these commands keeps pasted text away from the digit-only rule.
                if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
                    e.Handled = true;
            }
            catch (Exception ex)
            { Services.ClassExceptions.exception(ex, ""); }
        }
    }
}
