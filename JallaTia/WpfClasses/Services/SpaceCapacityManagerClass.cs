/*
 * Queries the web service at ConstantVariable.UrlWeb for a user's storage figures, with the user
 * identified by email. One call reads a usage percentage from api/User and also stores it in the
 * shared ConstantVariable.ProcessBarValue. The other call reads a whole-number space value from
 * api/Information. Non-OK responses and failures both give 0, and failures are logged and shown on
 * the UI thread.
 */
using JallaTia.Classes;
using Newtonsoft.Json;
using RestSharp;
using System;
using JallaTia.WpfClasses.GartevelMessageBox;
using System.Windows;
namespace JallaTia.WpfClasses.Services
{
    public class SpaceCapacityManagerClass
    {

        public double GetRemainingSpaceUserAndPercentage(string email)
        {
            //چک کردن فضای باقی مانده کاربر
            int ResultRemainInSpaceUserAndPercentage = 0;
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/User");
                request.AddParameter("email", email);
                IRestResponse response = client.Execute(request);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var result = response.Content;
                    // Slashes are turned into dots and everything from the first dot on is
                    // dropped, so a body of 45/7 or 45.7 gives 45. A body with neither character
                    // makes Substring throw, and the method returns 0.
                    if (result.Contains("/"))
                    {
                        result = result.Replace("/", ".");
                    }
                    var indexOfDot = result.IndexOf(".");
                    var textPercentage = result.Substring(0, indexOfDot);

                    // The shared value is written only on success, so after a failure it keeps its
                    // previous value.
                    ConstantVariable.ProcessBarValue = Convert.ToDouble(textPercentage);

                    return Convert.ToDouble(textPercentage);
                }

            }
            catch (Exception ex)
            {
                //---به علت اختلاف رنگ ریسورس برنامه و کتابخانه ------
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
                 });
                ResultRemainInSpaceUserAndPercentage = 0;
            }
            return ResultRemainInSpaceUserAndPercentage;
        }

        //Check Space
        public int GetSpace(string email)
        {
            //چک کردن فضای باقی مانده کاربر
            int ResultSpace = 0;
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/Information");
                request.AddParameter("email", email);
                IRestResponse response = client.Execute(request);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var result = response.Content;
                    // Any body that is not a plain integer, including a quoted or decimal value,
                    // throws here and leads to a result of 0.
                    return Int32.Parse(result);
                }

            }
            catch (Exception ex)
            {
                //---به علت اختلاف رنگ ریسورس برنامه و کتابخانه ------
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ClassExceptions.exception(ex, "");
                    csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
                });
                ResultSpace = 0;
            }
            return ResultSpace;
        }


    }
}
