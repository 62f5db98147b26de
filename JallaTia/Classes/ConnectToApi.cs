/*
 * Wraps synchronous HTTP calls made with RestSharp, mostly to the web API at
 * ConstantVariable.UrlWeb and, for text messages, to a separate SMS gateway. Each method builds
 * its own RestClient and request, runs it, and turns the response into a number, a string or the
 * raw IRestResponse for the caller. The class has no fields, so calls share no state and can be
 * made in any order. Error handling varies by method: some catch everything and return 0 or an
 * empty string, while others let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;


using Newtonsoft.Json;
using System.Windows;
using System.Net;
using RestSharp;
using JallaTia.WpfClasses.GartevelMessageBox;
using System.Diagnostics.Eventing.Reader;
using JallaTia.WpfClasses.Services;
using JallaTia;
using JallaTia.WpfClasses.Models;

namespace JallaTia.Classes
{
    public class ConnectToApi
    {

        /// <summary>
        /// Asks the server for the user's remaining space and returns only its whole-number part,
        /// or 0 on a non-OK status or any exception. Its three log writes are unconditional, unlike
        /// the IsSaveEventInService-guarded logging elsewhere.
        /// </summary>
        public double GetRemainingSpaceUser(string email)
        {
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/User", Method.GET);
                request.AddParameter("email", email);

                IRestResponse response = client.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    new ServiceLogEvents().WriteEvent("start in method GetRemainingSpaceUser");
                    var content = response.Content;
                    // A slash is treated as a decimal separator, so "12/7" becomes "12.7" before
                    // truncation.
                    if (content.Contains("/"))
                    {
                        new ServiceLogEvents().WriteEvent("content.Contains.//GetRemainingSpaceUser");
                        content = content.Replace("/", ".");

                    }
                    int dotIndex = content.IndexOf(".");
                    // Cuts at the first dot only when the dot is past the start: "12.7" becomes
                    // "12" and then 12. A body with a leading dot is passed on unchanged.
                    if (dotIndex > 0)
                    {
                        content = content.Substring(0, dotIndex);
                    }
                    var size = Math.Round(Convert.ToDouble(content));
                    new ServiceLogEvents().WriteEvent("end in method GetRemainingSpaceUser");
                    return size;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return 0;
            }
        }

        /// <summary>
        /// Returns the server's body unchanged on 200 and an empty string otherwise. A non-OK reply
        /// and an exception both give "", so callers cannot tell them apart.
        /// </summary>
        public string GetExpireDate(string email)
        {
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/ValidateOrder", Method.GET);

                request.AddParameter("email", email);

                IRestResponse response = (RestResponse)client.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return response.Content;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex);
                return "";
            }
        }

        /// <summary>
        /// Posts the message to the SMS gateway and returns the gateway's body whatever its status
        /// code. Only an exception leads to the empty string returned at the end.
        /// </summary>
        public string SendSms(string message, string destinationNumber, bool callFromUI)
        {
            try
            {
                // A fixed suffix line is added to every outgoing message, so callers should not
                // add it themselves.
                message = message + "\n " + "لغو11";
                var client = new RestClient("http://sms-gateway.example");
                var request = new RestRequest("api/SMSsendList", Method.POST);
                request.AddParameter("userName", "<SMS_USERNAME>");
                request.AddParameter("password", "<SMS_PASSWORD>");
                request.AddParameter("smsNumber", "<SMS_SENDER_NUMBER>");
                request.AddParameter("message", message);
                request.AddParameter("destination", destinationNumber);
                request.AddParameter("isFlash", "false");
                request.AddParameter("min1", "0");

                var response = client.Execute(request);
                var content = response.Content;
                return content;
            }
            catch (Exception ex)
            {
                // On the UI path the error is handled through the WPF dispatcher, because the
                // message box has to run on the UI thread. On the service path nothing is shown,
                // and the message goes to the service error log file.
                if (callFromUI)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ClassExceptions.exception(ex);
                        csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                    }));
                }
                else
                {
                    ClassExceptions.exception(ex);

                    new WindowsService().WriteOnServiceErrorLogFile(
                        new WindowsService().GetServiceExceptionFilePath(callFromUI),
                        ex.Message);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Uploads a zip backup with its metadata as query parameters and returns the raw response.
        /// It returns null, without any request, when the file does not exist, so callers must
        /// check for null before reading the response.
        /// </summary>
        public IRestResponse SendFileToServer(string email, string zipFilePath, string backupName, bool? IsSendSms, string CustomMessage, string Token)
        {
            if (File.Exists(zipFilePath))
            {
                // The template is filled in only when one is given. An empty or null message is
                // sent as it is.
                if (!string.IsNullOrEmpty(CustomMessage))
                {
                    CustomMessage = CreateCustomMessage(email, backupName, CustomMessage);
                }

                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/BackupUploadSync3", Method.POST);
                request.AddFile("file", zipFilePath);
                request.AddQueryParameter("filename", backupName);
                request.AddQueryParameter("email", email);
                // A null IsSendSms counts as false and is sent as "0".
                request.AddQueryParameter("IsSendSms", IsSendSms.GetValueOrDefault()?"1":"0");
                request.AddQueryParameter("CustomMessage", CustomMessage);
                request.AddQueryParameter("Token", Token);
                // Timeout is in milliseconds: 1800000 ms is 30 minutes, which leaves room for
                // large uploads.
                client.Timeout = 1800000;
                var response = client.Execute(request);

                if (ConstantVariable.IsSaveEventInService)
                {
                    new ServiceLogEvents().WriteEvent("response.StatusCode:" + response.StatusCode.ToString());
                    new ServiceLogEvents().WriteEvent("response.ErrorMessage:" + response.ErrorMessage);
                    new ServiceLogEvents().WriteEvent("response.StatusDescription:" + response.StatusDescription);
                    new ServiceLogEvents().WriteEvent("customMessage:" + CustomMessage);
                }

                return response;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the {BACKNAME}, {DATE}, {TIME} and {EMAIL} placeholders. A backup name or email
        /// longer than 25 characters is cut to its first 24, while one of exactly 25 stays whole.
        /// </summary>
        private string CreateCustomMessage(string email,string backupName,string CustomMessage)
        {
            // The DateTime is rebuilt to the second and then formatted as HH:mm, so 14:05:33
            // becomes "14:05".
            var time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second).ToString("HH:mm");

            CustomMessage = CustomMessage.Replace("{BACKNAME}", backupName.Length>25?backupName.Substring(0,24):backupName);
            CustomMessage = CustomMessage.Replace("{DATE}", ConstantVariable.getPersianDate(DateTime.Now));
            CustomMessage = CustomMessage.Replace("{TIME}", time);
            CustomMessage = CustomMessage.Replace("{EMAIL}", email.Length>25?email.Substring(0,24):email);

            return CustomMessage;
        }




        /// <summary>
        /// Returns the raw response, and parsing the time is left to the caller.
        /// </summary>
        public IRestResponse GetTimeFromServer()
        {
            var client = new RestClient(ConstantVariable.UrlWeb);
            var request = new RestRequest("api/ServerTime");
            request.Method = Method.GET;
            return client.Execute(request);
        }

       

        /// <summary>
        /// Sets Email on the caller's JobInfo object before it is serialized to JSON. The caller's
        /// instance is changed as a side effect.
        /// </summary>
        public IRestResponse SendJobInfo(string email,JobInfo jobinfo)
        {
            var client = new RestClient(ConstantVariable.UrlWeb);
            var request = new RestRequest("api/JobInfo");
            request.Method = Method.POST;
            jobinfo.Email = email;
            request.RequestFormat = RestSharp.DataFormat.Json;
            request.AddJsonBody(jobinfo);
            return client.Execute(request);
        }

        /// <summary>
        /// Returns the integer body on 200 and 0 otherwise. int.Parse is not guarded here, so a
        /// non-integer body throws to the caller.
        /// </summary>
        private int SpaceSize(string email)
        {
            var client = new RestClient(ConstantVariable.UrlWeb);
            var request = new RestRequest("api/Information");
            request.Method = Method.GET;

            request.AddParameter("email", email);
            var response = client.Execute(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return int.Parse(response.Content);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Maps the validation reply to a code: 1 for OK, 2 for not acceptable, 3 for forbidden and
        /// 5 for anything else. No path returns 4. There is no try block here, so exceptions reach
        /// the caller.
        /// </summary>
        public int CheckValidateEmail(string email, bool callFromUi)
        {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/ValidateEmail");
                request.Method = Method.GET;
                request.AddParameter("Email", email);
                

                var response = (IRestResponse)(RestResponse)client.Execute(request);


              

                if (response.StatusCode == HttpStatusCode.OK)
                {

                    return 1;

                }
                else if (response.StatusCode == HttpStatusCode.NotAcceptable ||response.StatusDescription== "NotAcceptableStatusDesc")
                {

                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent(
                        "Method CheckValidateEmail First Step  StatusCode :"+response.StatusCode.ToString()+ "StatusDesc :"+ response.StatusDescription+ "====>"+ response.ErrorMessage+ " \n  " + response.ErrorException +" "+ DateTime.Now);

                    }


                    // The body must parse as a long. Otherwise long.Parse throws, and 2 is never
                    // returned.
                    var date = long.Parse(response.Content);

                    return 2;
                }
                else if (response.StatusCode==HttpStatusCode.Forbidden)
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent(
                     "Method CheckValidateEmail First Step  StatusCode :" + response.StatusCode.ToString() + "StatusDesc :" + response.StatusDescription + "====>" + response.ErrorMessage + " \n  " + response.ErrorException + " " + DateTime.Now);

                    }
                    // A forbidden reply also alerts the user through Notification by email and
                    // SMS, passing callFromUi along so the alert goes down the matching UI or
                    // service path.
                    new Notification().SendEmailAndSms("هشدار نرم افزار پشتیبان گیری نمونه", "کاربر گرامی حساب کاربری شما غیر فعال می باشد و نرم افزار قادر به پشتیبان گیری نیست جهت کسب اطلاعات بیشتر با پشتیبانی نمونه تماس حاصل نمایید   ", callFromUi);

                    return 3;
                }
                else
                {
                    if (ConstantVariable.IsSaveEventInService)
                    {
                        new ServiceLogEvents().WriteEvent(
                     "Method CheckValidateEmail First Step  StatusCode :" + response.StatusCode.ToString() + "StatusDesc :" + response.StatusDescription + "====>" + response.ErrorMessage + " \n  " + response.ErrorException + " " + DateTime.Now);

                    }

                    return 5;
                }
           
        }
    } 


   
}
