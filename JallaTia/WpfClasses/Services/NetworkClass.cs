/*
 * Reports whether any network connection is available, using the framework's network-interface
 * check. If that check throws, the error is logged and shown and false is returned.
 */
using System;
using System.Net.NetworkInformation;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.Classes;

namespace JallaTia.WpfClasses.Services
{
    public class NetworkClass
    {
        public bool IsConnectNetwork()
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable();
                
            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                JallaTia.WpfClasses.GartevelMessageBox.csGartevelMessageBox.Show(ex.Message, "", System.Windows.MessageBoxButton.OK);
            }
            return false;
        }
    }
}
