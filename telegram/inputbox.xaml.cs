/*
 * Modal dialog for typing a numeric code. Input that does not parse as an integer is blocked, and
 * Enter or the save button closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace telegram
{
    /// <summary>
    /// Interaction logic for InputBox.xaml
    /// </summary>
    public partial class InputBox : Window
    {
        /// <summary>
        /// Set only by the save button, so it stays "" when the dialog is closed with Enter.
        /// </summary>
        public string Form_value = "";

        public InputBox()
        {
            InitializeComponent();
            this.txt1.Focus();
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Form_value = txt1.Text;
            this.Close();

        }

        /// <summary>
        /// Each typed text chunk must parse as an int, so letters, spaces and signs are rejected by
        /// marking the event handled.
        /// </summary>
        private void txt1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {

            try
            {
                int.Parse(e.Text);
            }
            catch
            {
                e.Handled = true;
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            try
            {
                // Closes without copying the text into Form_value, so callers read txt1.Text.
                if (e.Key == Key.Return)
                {
                    this.Close();
                }
            }
            catch (Exception )
            {
            }
        }
    }
}
