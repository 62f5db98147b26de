/*
 * Shows the application's own message dialog modally and reports its result through the shared
 * static field rs, or passes short notices to a method on the main window that it finds by
 * reflection.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace JallaTia.WpfClasses.GartevelMessageBox
{
    public static class csGartevelMessageBox
    {
        /// <summary>
        /// Every Show overload uses this field: each one resets it to None before the dialog opens
        /// and returns it as it stands once the dialog closes.
        /// </summary>
        public static MessageBoxResult rs;
        //***  متغیر مربوط به صفحه اصلی فرم جهت قرار گیری پیام کوچک فرم *** 
        #region version5
        public static object mainWindow;

        public static MessageBoxResult Show(UserControl Option, bool UserAccess)
        {
            winGartevelMessageBox GartevelMessageBox = new winGartevelMessageBox(Option, UserAccess);
            rs = MessageBoxResult.None;
            GartevelMessageBox.ShowDialog();
            return rs;
        }
        #endregion

        #region version4
        public static MessageBoxResult Show(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK)
        {
            // Only this overload switches to the UI thread, so it is the one that can be called
            // from worker threads.
            Application.Current.Dispatcher.Invoke(() =>
            {
                winGartevelMessageBox GartevelMessageBox = new winGartevelMessageBox(messageBoxText, caption, button);
                rs = MessageBoxResult.None;
                GartevelMessageBox.ShowDialog();
            });
            return rs;
        }

        /// <summary>
        /// Looks up a ShowMessage_ToolTip method on mainWindow and passes it the text. The caption
        /// is unused, nothing happens if the method is absent, and the returned rs is left
        /// unchanged.
        /// </summary>
        public static MessageBoxResult ShowBaloon(string messageBoxText, string caption = "")
        {
            //--ToolTip mesage
            MethodInfo method = mainWindow.GetType().GetMethod("ShowMessage_ToolTip");
            if (method != null)
            {
                method.Invoke(mainWindow, new object[] { messageBoxText });
            }
            return rs;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            winGartevelMessageBox GartevelMessageBox = new winGartevelMessageBox(messageBoxText, caption, button, icon);
            rs = MessageBoxResult.None;
            GartevelMessageBox.ShowDialog();
            return rs;
        }

        #endregion

    }
}
