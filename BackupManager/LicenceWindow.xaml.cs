/*
 * Shows fixed terms in txbTerms. Accept writes those same terms to Licence.txt in the program's
 * base folder, overwriting any earlier copy, and closes with a true result; Decline closes with
 * false.
 */
using System;
using System.IO;
using System.Windows;

namespace BackupManager
{
    /// <summary>
    /// The licence agreement, shown by MainWindow until it is accepted.
    /// </summary>
    public partial class LicenceWindow : Window
    {
        private const string Terms =
            "1. این نرم افزار برای پشتیبان گیری از اطلاعات شما با حساب کاربری ثبت شده به کار می رود.\n" +
            "2. استفاده از نرم افزار تنها در مدت اعتبار حساب کاربری مجاز است.\n" +
            "3. نگهداری و آزمودن فایل های پشتیبان بر عهده کاربر است.\n" +
            "4. نرم افزار و فایل های آن نباید تغییر داده یا به دیگری واگذار شوند.";

        public LicenceWindow()
        {
            InitializeComponent();
            txbTerms.Text = Terms;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Licence.txt"), Terms);
            // Setting DialogResult closes a window opened with ShowDialog and hands the value back
            // to that call.
            DialogResult = true;
        }

        private void btnDecline_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
