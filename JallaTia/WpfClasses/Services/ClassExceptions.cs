/*
 * Records an exception in Controller's XML exception log, running the write on the WPF UI thread
 * through Dispatcher.Invoke. If that write itself throws, the failure's message is shown in a
 * message box instead.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace JallaTia.WpfClasses.Services
{
    public class ClassExceptions
    {
        #region DataMembers

        public static bool flagShowException { get; set; } = false;

        #endregion

        /// <summary>
        /// Writes the exception information to the exception log file.
        /// </summary>
        public static void exception(Exception ex, string ErrCode = "")
        {
            // Calls made while a designer hosts the control return at once, so the designer never
            // writes to the log.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;

            Controller ObjController = new Controller();
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ObjController.AddNewExceptionInformation(ex);
                }
                ));
            }
            catch (Exception exep)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.MessageBox.Show(exep.Message);
                }));
            }
        }


    }
}
