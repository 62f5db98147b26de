/*
 * Lists the databases on a server and lets the user tick the ones to use. The caller must set
 * NameServer, UserName and Password before the window loads, because Window_Loaded and both
 * select-all handlers pass them to ShowInstancesDatabase.GetAllDatabaseInSqlServer. That method
 * gets true from the checked handler and false otherwise. On save, the titles of ticked items are
 * gathered into lstSelectedDatabase, which the caller reads once the window closes.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using JallaTia.WpfClasses.Models;
using JallaTia.WpfClasses.Services;
using System;
using System.Collections.Generic;
using System.Windows;

namespace JallaTia.WpfClasses.WindowPage.fld_WinSelectDataBase
{
    /// <summary>
    /// Interaction logic for winSelectionDataBase.xaml
    /// </summary>
    public partial class winSelectionDataBase : Window
    {
        public string NameServer { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Filled only by btnSaveAndClose_Click and left empty when the window is cancelled.
        /// </summary>
        public List<string> lstSelectedDatabase = new List<string>();
        public winSelectionDataBase()
        {
            InitializeComponent();
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing ItemsSource and fetching a fresh list rebuilds every item, so ticks
                // made by hand are lost whenever the checkbox is toggled.
                lsbSelectDatabase.ItemsSource = null;
                lsbSelectDatabase.ItemsSource = new ShowInstancesDatabase().GetAllDatabaseInSqlServer(NameServer, UserName, Password, true);
            }
            catch (Exception ex)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");

            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                lsbSelectDatabase.ItemsSource = null;
                lsbSelectDatabase.ItemsSource = new ShowInstancesDatabase().GetAllDatabaseInSqlServer(NameServer, UserName, Password, false);
            }
            catch (Exception ex)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(ex, "");

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                lsbSelectDatabase.ItemsSource = new ShowInstancesDatabase().GetAllDatabaseInSqlServer(NameServer, UserName, Password, false);
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex, "");
            }
        }

        private void btnCansel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception error)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnSaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in lsbSelectDatabase.ItemsSource)
                {
                    // Each item is cast to DatabaseModel. An item of another type makes the cast
                    // null, and reading the property then throws into the catch below.
                    if ((item as DatabaseModel).SelectedDatabase)
                    {
                        lstSelectedDatabase.Add((item as DatabaseModel).TitleDatabase);
                    }
                }
                Close();
            }
            catch (Exception error)
            {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
                // On failure the error is logged and shown, and the window still closes.
                // lstSelectedDatabase may then hold only the titles collected before the
                // exception.
                csGartevelMessageBox.Show(error.Message, "", MessageBoxButton.OK);
                Close();
            }
        }
    }
}
