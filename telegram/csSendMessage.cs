/*
 * Sends queued text messages to a Telegram contact and signs a Telegram account in.
 * sendTextMessage turns Iranian phone formats into the "98..." form and reads the API settings
 * through ManageConfig. It then sends the head of csSendFile.lstMessage through sendText. sendText
 * shares the IsActiveSendMessage gate with csSendFile, and after each pass it removes the message
 * and calls sendTextMessage again to drain the queue. Authenticate requests a login code, asks for
 * it in an InputBox, and saves the settings only when sign-in succeeds.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using TeleSharp.TL;
using TLSharp.Core.Network;
using TLSharp.Core;
using System.Linq;
using telegram;
using telegram.Config;
using System.Runtime.CompilerServices;

namespace telegram
{
    public class csSendMessage
    {
        /// <summary>
        /// Reset before each send and returned by sendTextMessage.
        /// </summary>
        private string error = "";

        /// <summary>
        /// Must be set before Authenticate runs, because Authenticate closes this window after the
        /// code dialog. A null value throws there, and the exception is caught and shown.
        /// </summary>
        public TelegramValidation _TelegramValidation;
        /// <summary>
        /// Examples: "+98912..." becomes "98912...", "0098912..." becomes "98912...", and
        /// "09121234567" becomes "989121234567". Any other format is left unchanged.
        /// </summary>
        public string sendTextMessage(string _number)
        {

            try
            {

                if (_number.StartsWith("0098") || _number.StartsWith("+98"))
                {
                    if (_number.StartsWith("+98"))
                    {
                        _number = _number.Replace("+98", "98");
                    }
                    else if (_number.StartsWith("0098"))
                    {
                        var s = _number.Substring(4);
                        _number = "98" + s;
                    }
                }
                else if (_number.StartsWith("09"))
                {
                    var s = _number.Substring(1);
                    _number = "98" + s;
                }
                string hashCode;
                string apiId;
                // Both values stay "" when no settings load, and int.Parse("") below then throws
                // into the catch, which returns "".
                ReadApiAndHash(out hashCode, out apiId);
                error = "";
                if (csSendFile.lstMessage.Any())
                {
                    var message = csSendFile.lstMessage.FirstOrDefault();

                    // Not awaited, so this method returns before the message is sent.
                    sendText(_number, message, hashCode, int.Parse(apiId));

                }
                return error;
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args( _number));
                return "";
            }
        }



        /// <summary>
        /// Wraps Authenticate and logs anything that escapes its own catch.
        /// </summary>
        public async Task AuthenticateUser(string _apiHash, int _apiId, string _NumberToAuthenticate)
        {
            try
            {
                await Authenticate(_apiHash, _apiId, _NumberToAuthenticate);
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args( _apiHash, _apiId, _NumberToAuthenticate));
            }

        }

        private async Task sendText(string _number, string _message, string _apiHash, int _apiId)
        {

            try
            {
                // The flag is shared with csSendFile, so only one message send runs at a time
                // across instances.
                if (!csSendFile.IsActiveSendMessage)
                {
                    csSendFile.IsActiveSendMessage = true;
                    var client = new TelegramClient(_apiId, _apiHash);
                    await client.ConnectAsync();
                    if (client.IsUserAuthorized())
                    {
                        var contacts = await client.GetContactsAsync();
                        // Matches against the normalized number, so contact phones must be stored
                        // in the "98..." form with no "+".
                        var user = contacts.Users.Where(x => x.GetType() == typeof(TLUser))
                            .Cast<TLUser>()
                            .FirstOrDefault(x => x.Phone == _number);

                        if (user != null)
                            await client.SendMessageAsync(new TLInputPeerUser() { UserId = user.Id }, _message);
                        else
                            LogsDeveloperManagmentClass.CreateLogEvents("شماره در مخاطبین تلگرام یافت نشد", LogsDeveloperManagmentClass.Args(_number));
                    }
                    else
                    {
                        // The message stays queued and no further send is started.
                        System.Windows.MessageBox.Show("عدم دسترسی به حساب تلگرام");
                        csSendFile.IsActiveSendMessage = false;
                        return;
                    }
                    // List.Remove drops only the first equal string, so duplicate messages are
                    // each sent on later passes. Recursing after clearing the gate sends the next
                    // one.
                    csSendFile.lstMessage.Remove(_message);
                    csSendFile.IsActiveSendMessage = false;
                    sendTextMessage(_number);
                }
            }
            catch (Exception ex)
            {
                csSendFile.IsActiveSendMessage = false;
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args( _number, _message, _apiHash, _apiId));
            }
        }


        /// <summary>
        /// Persists the settings. Failures are logged and shown to the user but not rethrown.
        /// </summary>
        private void WriteApiAndHash(string _hash, string _apiId, string _Number)
        {
            try
            {
                ManageConfig.Save(_hash, _apiId, _Number);
                LogsDeveloperManagmentClass.CreateLogEvents("ذخیره تنظیمات تلگرام", LogsDeveloperManagmentClass.Args( _hash , _apiId , _Number));
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args( _hash , _apiId , _Number));
                System.Windows.MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// The out parameters default to "", so callers get defined values even when loading fails
        /// or returns null.
        /// </summary>
        private void ReadApiAndHash(out string _hash, out string _apiId)
        {
            _hash = "";
            _apiId = "";
            try
            {
                // Logged before loading, so the values logged are the empty defaults.
                LogsDeveloperManagmentClass.CreateLogEvents("خواندن تنظیمات تلگرام", LogsDeveloperManagmentClass.Args( _hash, _apiId));

                    var settings = ManageConfig.Load();

                    if (settings != null)
                    {
                        _hash = settings.HashCode;
                        _apiId = settings.ApiId;
                    }
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args( _hash, _apiId));
                System.Windows.MessageBox.Show(ex.Message);
            }
        }


        private async Task Authenticate(string _apiHash,int _apiId,string _NumberToAuthenticate)
        {
            try
            {
                var client = new TelegramClient(_apiId, _apiHash);
                await client.ConnectAsync();

                // The returned hash must be passed to MakeAuthAsync together with the code the
                // user types.
                var hash = await client.SendCodeRequestAsync(_NumberToAuthenticate);
                var popupCode = new InputBox();
                // ShowDialog blocks until the dialog closes, so the code is read only after the
                // user finishes.
                popupCode.ShowDialog();
                _TelegramValidation.CloseWin();

                // Reads the text box directly because closing with Enter never sets Form_value.
                var code = popupCode.txt1.Text;

                await client.MakeAuthAsync(_NumberToAuthenticate, hash, code);

                // Reached only if MakeAuthAsync did not throw, so failed sign-ins save nothing.
                WriteApiAndHash(_apiHash, _apiId.ToString(), _NumberToAuthenticate);

            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message, LogsDeveloperManagmentClass.Args( _apiHash, _apiId, _NumberToAuthenticate));
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
