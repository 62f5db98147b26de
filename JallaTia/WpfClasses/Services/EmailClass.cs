/*
 * Sends mail through Gmail's SMTP server on port 587 with SSL, and keeps the sender settings in
 * one database row. SendWarning mails a message and then either shows it in the UI or writes it to
 * the service log, depending on the caller. AllowLessSecureGmail sends a test mail and turns SMTP
 * failures into prompts. SaveOrEditConfig, LoadConfig and RemoveConfig all work on the Email row
 * keyed by ConstantVariable.EmailId, with the password stored DPAPI-protected and Base64-encoded.
 */
using System;
using System.Net.Mail;
using System.Net;
using System.Text.RegularExpressions;
using JallaTia.WpfClasses.GartevelMessageBox;
using System.Windows;
using System.Diagnostics;

using JallaTia.Properties;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JallaTia.WpfClasses.Services
{
    public class EmailClass
    {
        /// <summary>
        /// callFromUI picks the reporting route: true shows Message in a message box after sending,
        /// false appends it to the service error log. Every exception, including one from a
        /// malformed address, is caught; the UI route only passes it to ClassExceptions, while the
        /// service route also writes its text to the service log.
        /// </summary>
        public void SendWarning(string FromEmail,string ToEmail,string Subject,string Message, string Password, bool callFromUI)
        {
            try
            {
                // Create a new mail object
                using (MailMessage mMailMessage = new MailMessage())
                {

                    mMailMessage.From = new MailAddress(FromEmail);
                    mMailMessage.To.Add(ToEmail);
                    mMailMessage.Subject = Subject;
                    mMailMessage.Body = Message;


                    using (SmtpClient mSmtpClient = new SmtpClient("smtp.gmail.com", 587))
                    {
                        // 600000 ms is ten minutes, so Send may block the calling thread that
                        // long.
                        mSmtpClient.Timeout = 600000;
                        mSmtpClient.UseDefaultCredentials = false;
                        // The sender address doubles as the SMTP user name.
                        mSmtpClient.Credentials = new NetworkCredential(FromEmail, Password);
                        mSmtpClient.EnableSsl = true;


                        mSmtpClient.Send(mMailMessage);
                        if (callFromUI)
                        {
                            // Dispatcher.Invoke runs the message box on the UI thread, so
                            // SendWarning can be called from a worker thread.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                csGartevelMessageBox.Show(Message, "", System.Windows.MessageBoxButton.OK);
                            }));

                        }
                        else
                        {
                            WindowsService _winServiceClass = new WindowsService();
                            _winServiceClass.WriteOnServiceErrorLogFile(_winServiceClass.GetServiceExceptionFilePath(callFromUI), Message);
                        }

                    }
                }


            }
            catch (Exception ee)
            {
                if (callFromUI)
                {
                    ClassExceptions.exception(ee);
                }
                else
                {
                    ClassExceptions.exception(ee);
                    WindowsService _winServiceClass = new WindowsService();
                    _winServiceClass.WriteOnServiceErrorLogFile(_winServiceClass.GetServiceExceptionFilePath(callFromUI),ee.Message);
                }
            }
        }

        /// <summary>
        /// Uses the same SMTP settings as SendWarning and returns true only when Send completes. A
        /// caught failure shows a prompt, is logged with the four text arguments and returns false;
        /// exception types not caught below, such as one from an invalid address, reach the caller.
        /// </summary>
        public bool AllowLessSecureGmail(string FromEmail,string ToEmail,string Subject,string Message, string Password)
        {
            bool result = false;
            try
            {
                using (MailMessage mMailMessage = new MailMessage())
                {
                    mMailMessage.From = new MailAddress(FromEmail);
                    mMailMessage.To.Add(ToEmail);
                    mMailMessage.Subject = Subject;
                    mMailMessage.Body = Message;

                    using (SmtpClient mSmtpClient = new SmtpClient("smtp.gmail.com", 587))
                    {
                        mSmtpClient.Timeout = 600000;
                        mSmtpClient.UseDefaultCredentials = false;
                        mSmtpClient.Credentials = new System.Net.NetworkCredential(FromEmail, Password);
                        mSmtpClient.EnableSsl = true;
                        mSmtpClient.Send(mMailMessage);
                        result = true;
                    }
                }

            }

            catch (SmtpFailedRecipientException ex)
            {
                csGartevelMessageBox.Show(" .اتصال برقرار نشد، دسترسی به smtp.gmail.com با شکست مواجه شد.", "", System.Windows.MessageBoxButton.OK);

                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message,
                    LogsDeveloperManagmentClass.Args(FromEmail, ToEmail, Subject, Message));

            }
            catch (SmtpException ex)
            {
                var answer = csGartevelMessageBox.Show(" ابتدا از صحت آدرس و رمز ایمیل خود اطمینان حاصل کنید در غیر اینصورت ایمیل شما اجازه دسترسی برنامه را محدود کرده." +
                    "ابتدا با مرورگر خود وارد حساب کاربری خود شده سپس کلید تایید را زده و از جیمیل خود اجازه را صادر کنید", "عدم اتصال",
                    System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Information);
                // Compares the result's name, so only Yes starts the page through Process.Start;
                // either answer logs the error.
                if (answer.ToString() == "Yes")
                {
                    Process.Start("https://myaccount.google.com/lesssecureapps");
                }
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message,
                     LogsDeveloperManagmentClass.Args(FromEmail, ToEmail, Subject, Message));
            }
            catch (System.TimeoutException ex)
            {
                csGartevelMessageBox.Show("مدت 10 دقیقه از ارسال ایمیل گذشته ، و فایلی ارسال نشده لطفا سرعت شبکه اینترنت خود را بررسی کنید", "The operation has timed out.", System.Windows.MessageBoxButton.OK);
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message,
                     LogsDeveloperManagmentClass.Args(FromEmail, ToEmail, Subject, Message));
            }
            return result;
        }

        /// <summary>
        /// Check the Validation of the email string 
        /// </summary>
        /// <returns>bool</returns>
        public bool IsValid(string email)
        {
            try
            {
                // Case-insensitive match. The local part is either a quoted string or characters
                // with no leading, trailing or doubled dot. The domain must start with a letter or
                // digit, have at least two characters before a dot and end in at least two
                // letters, so a one-letter ending fails. A null input makes IsMatch throw, and the
                // catch turns that into false.
                Regex regex = new Regex(@"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""" +
                            @"|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)" +
                            @"@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$", RegexOptions.IgnoreCase);
                return regex.IsMatch(email);
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message,
                    LogsDeveloperManagmentClass.Args());
                return false;
            }
        }

        public void SaveOrEditConfig(string password, string sender, string receiver)
        {
            try
            {
                // LocalMachine scope ties the ciphertext to this computer, so LoadConfig can
                // reverse it here but not on another machine. A null password throws in GetBytes,
                // and the catch then leaves the stored row as it was.
                password = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.LocalMachine));
                using (BackupManagerContext context = new BackupManagerContext())
                {
                    // Only the row keyed by ConstantVariable.EmailId is used: when it is missing
                    // it is inserted, otherwise it is overwritten in place, and a single
                    // SaveChanges covers either case.
                    var res = context.Email.FirstOrDefault(m => m.EmailId == ConstantVariable.EmailId);
                    if (res == null) //not existing
                    {
                        EmailModel emailModel = new EmailModel();
                        emailModel.EmailId = ConstantVariable.EmailId;
                        emailModel.Password = password;
                        emailModel.ReceiverAddress = receiver;
                        emailModel.SenderAddress = sender;

                        context.Email.Add(emailModel);
                    }
                    else //edit
                    {
                        res.SenderAddress = sender;
                        res.Password = password;
                        res.ReceiverAddress = receiver;
                        res.EmailId = ConstantVariable.EmailId;
                    }
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message,
                    LogsDeveloperManagmentClass.Args());
            }
        }

        /// <summary>
        /// Returns the settings row with its password turned back to plain text, or null when there
        /// is no row or reading fails.
        /// </summary>
        public EmailModel LoadConfig()
        {
            try
            {
                using (BackupManagerContext context = new BackupManagerContext())
                {
                    var res = context.Email.FirstOrDefault(m => m.EmailId == ConstantVariable.EmailId);
                    if (res != null)
                    {
                        try
                        {
                            // Reverses SaveOrEditConfig: Base64 decode, DPAPI unprotect, UTF-8
                            // decode. The plain text is set only on the returned object, and this
                            // method never calls SaveChanges, so the stored value stays protected.
                            res.Password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(res.Password), null, DataProtectionScope.LocalMachine));
                        }
                        catch
                        {
                            // a password saved before passwords were protected stays as it was stored
                        }
                    }
                    return res;
                }
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message,
                    LogsDeveloperManagmentClass.Args());
                return null;
            }
        }

        public void RemoveConfig()
        {
            try
            {
                using (BackupManagerContext context = new BackupManagerContext())
                {
                    // With no matching row, res is null; whatever Remove raises for null is caught
                    // below and logged, and nothing changes.
                    var res = context.Email.FirstOrDefault(m => m.EmailId == ConstantVariable.EmailId);
                    context.Email.Remove(res);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                LogsDeveloperManagmentClass.CreateLogEvents(ex.Message,
                    LogsDeveloperManagmentClass.Args());
            }
        }
    }
}
