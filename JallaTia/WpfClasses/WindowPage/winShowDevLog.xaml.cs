/*
 * Shows whether developer logging is active and lists two logs from
 * LogsDeveloperManagmentClass.GetAllLogList: the developer events (Item1) and the exception
 * entries (Item2). The exception list can be filtered by search text, and a delete button clears
 * all log events and reloads the view. Errors are logged and also shown in a message box.
 */
using JallaTia.Classes;
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Services;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JallaTia.WpfClasses.WindowPage
{
    /// <summary>
    /// Interaction logic for winShowDevLog.xaml
    /// </summary>
    public partial class WinShowDevLog : Window
    {
        public WinShowDevLog()
        {
            InitializeComponent();
            LoadAllLog();
        }

        public void LoadAllLog()
		{
			try
			{
				// The status label only reports the ISActiveLog flag and does not change it.
				if (ConstantVariable.ISActiveLog == true)
				{
					txbStatusLog.Text = "Active";
					txbStatusLog.Foreground = new SolidColorBrush(Colors.Green);
				}
				else
				{
					txbStatusLog.Text = "UnActive";
					txbStatusLog.Foreground = new SolidColorBrush(Colors.Gray);
				}
				var items = LogsDeveloperManagmentClass.GetAllLogList();
				lstShowDevLog.ItemsSource = items.Item1;
				lstExeptionLog.ItemsSource = items.Item2;
			}
			catch (Exception ex)
			{
				ClassExceptions.exception(ex, "");
				csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
			}
		}

        private void btnDeleteAllLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogsDeveloperManagmentClass.DeleteAllLogEvents();
                // The window reloads after deleting, so both lists and the status label show the
                // state after the delete.
                LoadAllLog();

            }
            catch (Exception ex)
            {
                ClassExceptions.exception(ex, "");
                csGartevelMessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }
        }

        private void txtSearchOnException_TextChanged(object sender, TextChangedEventArgs e)
        {
          // The full log is read again on every keystroke, so the filter always runs against
          // current data and not against the list already on screen.
          var Log = LogsDeveloperManagmentClass.GetAllLogList().Item2;
            if(!string.IsNullOrEmpty(txtSearchOnException.Text))
            {
                // Contains is case-sensitive, so "Null" does not match "null".
                var items = Log.Where(x => x.Contains(txtSearchOnException.Text)).ToList();
                // Clearing ItemsSource before assigning it makes the list rebind even when the new
                // sequence is the same object.
                lstExeptionLog.ItemsSource = null;
                lstExeptionLog.ItemsSource = items;
            }
            else
            {
                lstExeptionLog.ItemsSource = null;
                lstExeptionLog.ItemsSource = Log;
            }
        }

        private void txtCommand_TextChanged(object sender, TextChangedEventArgs e)
        {
                      
        }
    }
}
