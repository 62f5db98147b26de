/*
 * Keeps a 12-hour time in three text boxes (hour, minute, AM/PM) with a separator box between hour
 * and minute. Focus on a box sets Select, which tells the shared up/down buttons which part to
 * change. Every step or read joins the four texts into one string such as "09:30PM" (with ":" in
 * the separator box), parses it with DateTime.Parse and writes the changed parts back with the
 * "hh", "mm" and "tt" formats. Typed digits are filtered so the hour stays at most 12 and the
 * minute at most 59, and paste is blocked. GetTime, SetTime and ClearTime let other code read,
 * write and reset the value.
 */
using JallaTia.WpfClasses.Services;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JallaTia.WpfClasses.UserControls
{
    /// <summary>
    /// Interaction logic for uctimepicker.xaml
    /// </summary>

    public partial class ucTimePicker : UserControl
    {
        /// <summary>
        /// 0 = hour, 1 = minute, 2 = AM/PM; it starts at 0, so the buttons change the hour until
        /// another box gets focus.
        /// </summary>
        private int Select = 0;

        public ucTimePicker()
        {
            InitializeComponent();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the minute text is rewritten, so minutes wrap without carrying: 11:59 AM
                // stepped up gives "00" while the hour stays "11".
                if (Select == 1)
                {
                    string min = DateTime.Parse($"{txbHour.Text}{txbPoint.Text}{txbMin.Text}{txbAMPM.Text}").AddMinutes(1).ToString("mm");
                    txbMin.Text = min;
                }
                else if (Select == 2)
                {
                    // Any text other than "AM", including empty, becomes "AM".
                    if (txbAMPM.Text == "AM")
                    {
                        txbAMPM.Text = "PM";
                    }
                    else
                    {
                        txbAMPM.Text = "AM";
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(txbHour.Text) == false && string.IsNullOrEmpty(txbMin.Text) == false)
                    {
                        DateTime dtTime = DateTime.Parse($"{txbHour.Text}{txbPoint.Text}{txbMin.Text}{txbAMPM.Text}");
                        // The whole DateTime is shifted and all three parts rewritten, so crossing
                        // twelve also flips the designator: 11:30 AM becomes 12:30 PM.
                        dtTime = dtTime.AddHours(1);
                        txbMin.Text = dtTime.ToString("mm");
                        txbHour.Text = dtTime.ToString("hh");
                        txbAMPM.Text = dtTime.ToString("tt");
                    }
                    else
                    {
                        // With hour or minute empty there is nothing to parse, so the value starts
                        // one hour from now.
                        DateTime dtTime = DateTime.Now.AddHours(1);
                        txbMin.Text = dtTime.ToString("mm");
                        txbHour.Text = dtTime.ToString("hh");
                        txbAMPM.Text = dtTime.ToString("tt");
                    }
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
                // A parse failure (for example a partly typed or empty AM/PM box) resets all three
                // boxes to the current time.
                DateTime dtTime = DateTime.Now;
                txbHour.Text = dtTime.ToString("hh");
                txbMin.Text = dtTime.ToString("mm");
                txbAMPM.Text = dtTime.ToString("tt");
            }
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Select == 1)
                {
                    // Minutes wrap here as well: "00" stepped down gives "59" and the hour is left
                    // as it is.
                    string min = DateTime.Parse($"{txbHour.Text}{txbPoint.Text}{txbMin.Text}{txbAMPM.Text}").AddMinutes(-1).ToString("mm");
                    txbMin.Text = min;
                }
                else if (Select == 2)
                {
                    if (txbAMPM.Text == "AM")
                    {
                        txbAMPM.Text = "PM";
                    }
                    else
                    {
                        txbAMPM.Text = "AM";
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(txbHour.Text) == false && string.IsNullOrEmpty(txbMin.Text) == false)
                    {
                        DateTime dtTime = DateTime.Parse($"{txbHour.Text}{txbPoint.Text}{txbMin.Text}{txbAMPM.Text}");
                        // 12:15 PM stepped down gives 11:15 AM, because the designator is
                        // rewritten from the shifted value.
                        dtTime = dtTime.AddHours(-1);
                        txbMin.Text = dtTime.ToString("mm");
                        txbHour.Text = dtTime.ToString("hh");
                        txbAMPM.Text = dtTime.ToString("tt");
                    }
                    else
                    {
                        DateTime dtTime = DateTime.Now.AddHours(-1);
                        txbMin.Text = dtTime.ToString("mm");
                        txbHour.Text = dtTime.ToString("hh");
                        txbAMPM.Text = dtTime.ToString("tt");
                    }
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
                DateTime dtTime = DateTime.Now;
                txbHour.Text = dtTime.ToString("hh");
                txbMin.Text = dtTime.ToString("mm");
                txbAMPM.Text = dtTime.ToString("tt");
            }
        }
        private void txbMin_GotFocus(object sender, RoutedEventArgs e)
        {
            Select = 1;
        }

        private void txbHour_GotFocus(object sender, RoutedEventArgs e)
        {
            Select = 0;
        }

        private void txbHour_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // IsValidHour treats the first character of the current text as a tens digit: with
                // "1" in the box, typing "2" gives 10 + 2 = 12 and is accepted, while typing "5"
                // gives 15 and is rejected here.
                e.Handled = !IsValidHour(((TextBox)sender).Text, e.Text);
                if (e.Handled)
                {

                    // A rejected digit is not simply dropped: the box is emptied and the digit
                    // alone is let through if it is at most 12, so "1" followed by "5" leaves "5".
                    // Non-digit input stays rejected.
                    Tuple<bool, int> resul = IsThisNumber(e.Text);
                    if (resul.Item1)
                    {
                        string Origanaltext = ((TextBox)sender).Text;
                        // The parsed value is not used; if the current text is not a number this
                        // throws, the catch runs, and the box is not emptied.
                        int.Parse(Origanaltext);
                        txbHour.Text = "";
                        if (resul.Item2 <= 12)
                        {
                            e.Handled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void txbMin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Same scheme as for the hour with a limit of 59: "5" then "9" gives 50 + 9 = 59
                // and is accepted.
                e.Handled = !IsValidMin(((TextBox)sender).Text, e.Text);
                if (e.Handled)
                {
                    Tuple<bool, int> resul = IsThisNumber(e.Text);
                    if (resul.Item1)
                    {
                        string Origanaltext = ((TextBox)sender).Text;
                        int.Parse(Origanaltext);
                        txbMin.Text = "";
                        if (resul.Item2 <= 59)
                        {
                            e.Handled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
                // After logging, the exception is thrown on from the event handler instead of
                // being swallowed as the other handlers do.
                throw ex;
            }
        }

        /// <summary>
        /// Returns (true, n) for text int.TryParse accepts, otherwise (false, 0), because TryParse
        /// sets its out value to 0 on failure.
        /// </summary>
        public Tuple<bool, int> IsThisNumber(string text)
        {
            try
            {
                // انسن بودن را بررسی میکند و در صورت نمونی بودن مقدادیر میدهد
                if (int.TryParse(text, out int number))
                {
                    return Tuple.Create(true, number);
                }
                return Tuple.Create(false, number);
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
                return null;
            }
        }

        public bool IsValidHour(string PreviousValue, string str)
        {
            try
            {
                int Number;
                // An empty box counts as "0", so the first typed digit is checked against 0 +
                // digit.
                if (PreviousValue == "") PreviousValue = "0";
                // بررسی  عمده بودن
                if (int.TryParse(str, out Number))
                {
                    // FirstOrDefault takes only the first character, so for "1" this parses "10";
                    // the rest of the text is ignored.
                    if (int.TryParse(PreviousValue.FirstOrDefault().ToString() + "0", out int PreviousNumber))
                    {
                        if (PreviousNumber + Number <= 12) // در ساعت
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
                return false;
            }
        }
        public bool IsValidMin(string PreviousValue, string str)
        {
            try
            {
                int Number;
                if (PreviousValue == "") PreviousValue = "0";
                // بررسی  عمده بودن
                if (int.TryParse(str, out Number))
                {
                    if (int.TryParse(PreviousValue.FirstOrDefault().ToString() + "0", out int PreviousNumber))
                    {
                        if (PreviousNumber + Number <= 59) // در دقیقه
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
                return false;
            }
        }

        private void CommandBinding_CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Turning CanExecute off stops the bound command, so text can only arrive one key
                // at a time through the PreviewTextInput filters.
                e.CanExecute = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = false;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        public DateTime? GetTime()
        {
            try
            {
                string hour = "";
                string min = "";
                string AMPM = "";
                string point = "";
                // The texts are read through the control's Dispatcher so that GetTime can be
                // called from a thread other than the UI thread; parsing happens after the Invoke
                // returns.
                txbHour.Dispatcher.Invoke(() =>
                {
                    hour = txbHour.Text;
                    min = txbMin.Text;
                    AMPM = txbAMPM.Text;
                    point = txbPoint.Text;
                });
                // The separator is not checked. Any empty part, or a string that fails to parse,
                // gives null instead of a time.
                if (string.IsNullOrEmpty(hour) == false && string.IsNullOrEmpty(min) == false && string.IsNullOrEmpty(AMPM) == false)
                {
                    // The parsed string has no date, so DateTime.Parse puts the current date on
                    // the result.
                    return DateTime.Parse($"{hour}{point}{min}{AMPM}");
                }
                else { return null; }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
                return null;
            }
        }

        public void ClearTime()
        {
            try
            {
                // The separator box is left as is; with the other three empty, GetTime returns
                // null until a time is set again.
                txbHour.Text = "";
                txbMin.Text = "";
                txbAMPM.Text = "";
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        public void SetTime(DateTime? newTime)
        {
            try
            {
                // A null argument leaves the current boxes unchanged; otherwise a 24-hour value
                // such as 14:05 is shown as "02", "05" and the "tt" designator.
                if (newTime != null)
                {
                    txbHour.Text = newTime?.ToString("hh");
                    txbMin.Text = newTime?.ToString("mm");
                    txbAMPM.Text = newTime?.ToString("tt");
                }
            }
            catch (Exception ex)
            {
                Services.ClassExceptions.exception(ex);
            }
        }

        private void txbAMPM_GotFocus(object sender, RoutedEventArgs e)
        {
            Select = 2;
        }
    }
}
