/*
 * Collects an API id, an API hash and a phone number, then passes them to
 * csSendMessage.AuthenticateUser to sign in a Telegram account.
 */
using System.Windows;

namespace telegram
{
    /// <summary>
    /// Interaction logic for TelegramValidation.xaml: connects a Telegram account.
    /// </summary>
    public partial class TelegramValidation : Window
    {
        public TelegramValidation()
        {
            InitializeComponent();
        }

        private async void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            string apiHash = txtApiHash.Text.Trim();
            string phoneNumber = txtPhoneNumber.Text.Trim();
            // The API id must parse as an int; the hash and the phone number only need to be
            // non-empty after trimming.
            if (apiHash == "" || phoneNumber == "" || !int.TryParse(txtApiId.Text.Trim(), out int apiId))
            {
                MessageBox.Show("لطفا API ID (عدد)، API Hash و شماره تلفن را وارد کنید");
                return;
            }
            // Disabled during sign-in so a second click cannot start another attempt.
            btnConnect.IsEnabled = false;
            await new csSendMessage { _TelegramValidation = this }.AuthenticateUser(apiHash, apiId, phoneNumber);
            btnConnect.IsEnabled = true;
        }

        public void CloseWin()
        {
            Close();
        }
    }
}
