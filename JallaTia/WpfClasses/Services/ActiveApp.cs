/*
 * Gathers machine identifiers and exchanges them with the web service at ConstantVariable.UrlWeb
 * through its api/User endpoint. The local MAC address comes from the network adapter list and the
 * first disk serial comes from WMI. The MAC address can be registered for a user or read back from
 * the server. The methods that call the server or WMI catch their own exceptions and fall back to
 * false or an empty string, so callers get a value instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using RestSharp;
using System.Net.NetworkInformation;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.Classes;
using System.Runtime.CompilerServices;
#region version6
namespace JallaTia.WpfClasses.Services
{
    // active app class
    public class EnableAppClass
    {
        /// <summary>
        /// Returns the address of the first adapter whose address text is not empty, or an empty
        /// string if none has one. The loop still visits every adapter but assigns only while the
        /// result is empty.
        /// </summary>
        public string GetMACAddressFromCurrentPC()
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            string MAcAddress = string.Empty;
            foreach (NetworkInterface adapter in networkInterfaces)
            {
                if (MAcAddress == string.Empty)// only return MAC Address from first card   
                {
                    MAcAddress = adapter.GetPhysicalAddress().ToString();
                }
            }
            return MAcAddress;
        }
        /// <summary>
        /// Sends the user ID and MAC ID as query parameters and returns the boolean the server
        /// sends back. If the body cannot be read as a bool, Data keeps its default of false. Any
        /// exception is logged and shown, and the method also returns false.
        /// </summary>
        public bool SendMACIdToServer(string UserID, string MACKID)
        {
            try
            {
                LogsDeveloperManagmentClass.CreateLogEvents
                       (
                        "",
                        LogsDeveloperManagmentClass.Args(new object[] { UserID, MACKID })
                       );
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/User");
                request.AddQueryParameter("UserID", UserID);
                request.AddQueryParameter("MACID", MACKID);
                var response = client.Execute<bool>(request);
                var ResultSendMACIdToServer = response.Data;
                return ResultSendMACIdToServer;

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
            }

            return false;

        }
        /// <summary>
        /// Only the first drive that WMI reports is used. A missing serial gives None. No drives,
        /// or any failure such as a null Model or InterfaceType, gives an empty string.
        /// </summary>
        public string GetHardSerialNumber()
        {
            string SerialNumber = "";
            try
            {
                List<HardDrive> HardDrivers = new List<HardDrive>();
                // WIN32 API
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    HardDrive hd = new HardDrive();
                    hd.Model = wmi_HD["Model"].ToString();
                    hd.Type = wmi_HD["InterfaceType"].ToString();
                    hd.SerialNo = wmi_HD["SerialNumber"] == null ? "None" : wmi_HD["SerialNumber"].ToString();
                    HardDrivers.Add(hd);
                }
                var Hard1 = HardDrivers.FirstOrDefault();
                SerialNumber = Hard1 == null ? "" : Hard1.SerialNo;
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }
            return SerialNumber;

        }
        public string GetMACIdFromServer(string UserID)
        {
            try
            {
                var client = new RestClient(ConstantVariable.UrlWeb);
                var request = new RestRequest("api/User");
                request.AddQueryParameter("UserID", UserID);
                var response = client.Execute(request);
                var MACID_FromServer = response.Content;
                //I want to remove '',' character with substring method
                if (MACID_FromServer != null && MACID_FromServer.Length > 2)
                {
                    // Strips the first and last character of the body, so a quoted JSON string
                    // such as "ABC" becomes ABC. Bodies of two characters or fewer return an empty
                    // string.
                    var CutMACIDFromServer = response.Content?.Substring(1, response.Content.Length - 2);
                    return CutMACIDFromServer;
                }
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
            }

            return String.Empty;

        }
    }
#endregion
    #region version5
    public class HardDrive  // class from WIN32_DiskDrive
    {
        private string _model = null;
        private string _type = null;
        private string _serialNo = null;

        public string Model { get { return _model; } set { _model = value; } }
        public string Type { get { return _type; } set { _type = value; } }
        public string SerialNo { get { return _serialNo; } set { _serialNo = value; } }


    }
    #endregion
}
