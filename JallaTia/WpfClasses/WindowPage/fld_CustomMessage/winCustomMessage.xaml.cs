/*
 * Edits a message template for one task, or for all tasks, in a text box. On open it loads the
 * stored template text and token for the given task ID, which is 0 when the parameterless
 * constructor is used. Placeholder buttons append tags such as {DATE} or {EMAIL} and then move the
 * caret and scroll to the end. The save buttons pass the text box contents and the token to
 * DatabaseServices. Every handler sends its exceptions to ClassExceptions.exception so that none
 * escape the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JallaTia.Classes;
using JallaTia.WpfClasses.Models;

namespace JallaTia.WpfClasses.WindowPage.fld_CustomMessage {
    /// <summary>
    /// Interaction logic for winCustomMessage.xaml
    /// </summary>
    public partial class winCustomMessage : Window {
        /// <summary>
        /// Task whose template is edited. It stays 0 when the parameterless constructor is used, so
        /// Load and btnSave_Click then both work with task ID 0.
        /// </summary>
        int Taskid = 0;
        public winCustomMessage() {
            InitializeComponent();
            Load();
        }
        public winCustomMessage(int TaskID) {
            InitializeComponent();
            Taskid = TaskID;
            // InitializeComponent must run first because Load writes into txtView and txtToken,
            // which exist only after the XAML is loaded.
            Load(TaskID);
        }


        private void Load(int taskID = 0) {
            try {
                // Each call creates its own DatabaseServices. If the template lookup throws, the
                // token lookup is skipped and txtToken keeps its XAML default.
                txtView.Text = new DatabaseServices().LoadCustomMessage(taskID);
                txtToken.Text = new DatabaseServices().LoadToken(taskID);
            } catch(Exception e) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(e, "");
            }
        }

        private void btnBackupName_Click(object sender, RoutedEventArgs e) {
            try {
                // Appends rather than replaces, so tags build up in the order they are clicked,
                // each followed by a space. For example, clicking this and then the date button
                // adds "{BACKNAME} {DATE} " after any existing text.
                txtView.Text += "{BACKNAME} ";
                FocusOnEnd();
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnReadyMessage1_Click(object sender, RoutedEventArgs e) {
            try {
                // The ready-made templates replace the whole text instead of appending, so
                // anything typed so far is discarded.
                txtView.Text = " 1;بکاپ ارسال شد ";
                FocusOnEnd();
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnReadyMessage2_Click(object sender, RoutedEventArgs e) {
            try {
                txtView.Text = " 1;{BACKNAME}";
                FocusOnEnd();
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnDate_Click(object sender, RoutedEventArgs e) {
            try {
                txtView.Text += "{DATE} ";
                FocusOnEnd();
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnTime_Click(object sender, RoutedEventArgs e) {
            try {
                txtView.Text += "{TIME} ";
                FocusOnEnd();
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e) {
            try {
                // An empty box is rejected before any database call. Text made only of spaces
                // passes this check and is saved.
                if(!String.IsNullOrEmpty(txtView.Text)) {
                    if(new DatabaseServices().SaveCustomMessage(txtView.Text, txtToken.Text, Taskid)) {
                        MessageBox.Show("قالب پیام با موفقیت ذخیره شد");
                        // The window closes only when the save reports success. On failure it
                        // stays open so the same text can be saved again.
                        Close();
                    } else {
                        MessageBox.Show("قالب پیام ذخیره نشد");
                    }
                } else {
                    MessageBox.Show("متن پیام خالی است ");
                }

            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnDiscard_Click(object sender, RoutedEventArgs e) {
            try {
                Close();
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnEmail_Click(object sender, RoutedEventArgs e) {
            try {
                txtView.Text += "{EMAIL} ";
                FocusOnEnd();
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e) {
            try {

                txtView.Text = string.Empty;
                txtView.Focus();
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }

        private void FocusOnEnd() {
            // Puts the caret after the last character, then scrolls horizontally to that
            // position's right edge so newly appended tags stay visible.
            txtView.CaretIndex = txtView.Text.Length;
            Rect charPos = txtView.GetRectFromCharacterIndex(txtView.CaretIndex);
            txtView.ScrollToHorizontalOffset(charPos.Right);
            txtView.Focus();
        }

        private void btnSaveAll_Click(object sender, RoutedEventArgs e) {
            try {
                // Starts true and is cleared only by a failed save. A failure does not stop the
                // loop, so the remaining tasks are still saved. With no tasks at all, the result
                // counts as success.
                bool isOk = true;
                if(!String.IsNullOrEmpty(txtView.Text)) {
                    // Writes the same text and token to every task that GetAllTasks returns.
                    // Taskid is not used here.
                    foreach(var item in new DatabaseServices().GetAllTasks()) {
                        if(new DatabaseServices().SaveCustomMessage(txtView.Text, txtToken.Text, item.TaskID)) {
                        } else {
                            isOk = false;
                        }
                    }
                }
                else {
                    MessageBox.Show("متن پیام خالی است ");
                    return;
                }
                if(isOk) {
                    MessageBox.Show("قالب پیام برای تمامی وظایف با موفقیت ذخیره شد");
                    Close();
                } else {
                    MessageBox.Show("قالب پیام ذخیره نشد");
                }
            } catch(Exception error) {
                JallaTia.WpfClasses.Services.ClassExceptions.exception(error, "");
            }
        }
    }
}
