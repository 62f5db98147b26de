/*
 * A custom WPF message box window. Each constructor fills in the message, caption, icon and
 * buttons, and the user's click writes a MessageBoxResult into the static csGartevelMessageBox.rs
 * before closing the window. SwichIcon turns a MessageBoxImage into a system icon bitmap, SwichBtn
 * shows the matching button set, and the FlagDefault field decides whether SwichBtn also focuses
 * the first button of that set. One constructor instead hosts a settings UserControl's content
 * inside an expander, with fixed Persian texts, and can disable that content. Hover handlers swap
 * images on each button, the window can be dragged with the left button, and a menu item copies
 * the message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media;

namespace JallaTia.WpfClasses.GartevelMessageBox
{
    /// <summary>
    /// Interaction logic for winGartevelMessageBox.xaml
    /// </summary>
    public partial class winGartevelMessageBox : Window
    {
        /// <summary>
        /// True until the constructor that takes a default result clears it; SwichBtn focuses the
        /// first button of its set only while this is true.
        /// </summary>
        private Boolean FlagDefault = true;

        /// <summary>
        /// Builds the locked-settings variant: the given UserControl's content is moved into the
        /// expander's container, shown read-only unless userAccess is true, and captioned with text
        /// taken from the control's Tag.
        /// </summary>
        public winGartevelMessageBox(UserControl Option, Boolean userAccess)//for Options
        {
            InitializeComponent();
            var optionContent = Option.Content;
            // The content must be detached first, because a WPF element can have only one logical
            // parent, and assigning it to the container while Option still holds it throws
            // InvalidOperationException.
            Option.Content = null;
            this.OptionContainerControl.Content = optionContent;
            // Disabling the hosted root also disables every element inside it, since IsEnabled is
            // inherited down the tree; the content must be a UIElement, otherwise the cast yields
            // null and the assignment throws.
            if (!userAccess)
                (this.OptionContainerControl.Content as UIElement).IsEnabled = false; 
            
            // Tag must be non-null and contain at least one '_'; the second segment becomes the
            // option message, so a Tag of "A_B_C" shows "B", while "AB" throws
            // IndexOutOfRangeException.
            string[] tagParts = Option.Tag.ToString().Split(new char[] { '_' });
            this.txtOptionMessage.Text = tagParts[1];

            this.btnOk.Visibility = System.Windows.Visibility.Visible;
            this.btnOk.Focus();
            this.Expander1.Visibility = System.Windows.Visibility.Visible;
            this.Expander1.Header = "با کلیک بر روی این بخش می توانید تنظیمات مربوطه را مشاهده و در صورت داشتن دسترسی، تغییر دهید";
            this.txtMessage.Text = "به دلیل تنظیمات انجام شده در بخش تنظیمات نرم افزار، شما مجاز به انجام این کار نیستید ";
            this.txtHeaderText.Text = "تنظیمات سیستم بسته است";
            // This variant has no icon; clearing Source removes any image set in XAML.
            this.imgUser.Source = null;
        }


        private void Expander1_Expanded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The simplest form has a message only, an OK button and no icon, and the header keeps its
        /// XAML text.
        /// </summary>
        public winGartevelMessageBox(string MessageText)
        {
            InitializeComponent();
            btnOk.Focus();
            btnOk.Visibility = System.Windows.Visibility.Visible;
            txtMessage.Text = MessageText;
            imgUser.Source = null;
        }


        public winGartevelMessageBox(string MessageText, string Caption)
        {
            InitializeComponent();
            this.btnOk.Focus();
            this.btnOk.Visibility = System.Windows.Visibility.Visible;
            this.txtMessage.Text = MessageText;            
            this.txtHeaderText.Text = Caption;
            this.imgUser.Source = null;
        }


        /// <summary>
        /// Same as the caption form, but SwichBtn chooses which buttons appear and which one gets
        /// focus.
        /// </summary>
        public winGartevelMessageBox(string MessageText, string Caption, MessageBoxButton btn)
        {
            this.InitializeComponent();
            this.txtMessage.Text = MessageText;            
            this.txtHeaderText.Text = Caption;            
            this.imgUser.Source = null;
            this.SwichBtn(btn);
        }


        /// <summary>
        /// Adds an icon through SwichIcon; an icon of None still clears the image.
        /// </summary>
        public winGartevelMessageBox(string MessageText, string Caption, MessageBoxButton btn, MessageBoxImage icon)
        {
            this.InitializeComponent();
            this.txtMessage.Text = MessageText;            
            this.txtHeaderText.Text = Caption;            
            this.SwichIcon(icon);
            this.SwichBtn(btn);
        }


        /// <summary>
        /// Like the icon form, but it then moves focus to the button named by Def.
        /// </summary>
        public winGartevelMessageBox(string MessageText, string Caption, MessageBoxButton btn, MessageBoxImage icon, MessageBoxResult Def)
        {
                this.InitializeComponent();
                this.txtMessage.Text = MessageText;                
                this.txtHeaderText.Text = Caption;                
                this.SwichIcon(icon);
                this.SwichBtn(btn);

                // SwichBtn has already run while FlagDefault was still true and has focused the
                // first button of the set, so the switch below moves focus on top of that. With
                // Def None nothing changes and that first button keeps focus; for example, YesNo
                // with Def No focuses btnYes in SwichBtn, then btnNo here.
                this.FlagDefault = false;
                switch (Def)
                {
                    case MessageBoxResult.Cancel: this.btnCancel.Focus();
                        break;
                    case MessageBoxResult.No: this.btnNo.Focus();
                        break;
                    case MessageBoxResult.None:
                        break;
                    case MessageBoxResult.OK: this.btnOk.Focus();
                        break;
                    case MessageBoxResult.Yes: this.btnYes.Focus();
                        break;
                    // Every named MessageBoxResult has its own case, so this branch is reached
                    // only for a value outside the enum, such as a cast integer; it then falls
                    // back to OK or Yes depending on the button set.
                    default: if (btn == MessageBoxButton.OK)
                        { this.btnOk.Focus(); }
                        else if (btn == MessageBoxButton.OKCancel)
                        { this.btnOk.Focus(); }
                        else if (btn == MessageBoxButton.YesNo)
                        { this.btnYes.Focus(); }
                        else if (btn == MessageBoxButton.YesNoCancel)
                        { this.btnYes.Focus(); }
                        break;
                }
        }
        
        
        /// <summary>
        /// Maps the icon kind to a system icon converted to a WPF BitmapSource; Int32Rect.Empty
        /// takes the whole icon and FromEmptyOptions keeps its native size.
        /// </summary>
        private void SwichIcon(System.Windows.MessageBoxImage icon)
        {
            switch (icon)
            {
                // MessageBoxImage.Information shares this enum value, so an Information request
                // lands here; likewise Warning matches Exclamation, and Error and Stop match Hand.
                case MessageBoxImage.Asterisk: //Information
                    this.imgUser.Source = Imaging.CreateBitmapSourceFromHIcon(
                        System.Drawing.SystemIcons.Asterisk.Handle,
                        System.Windows.Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    break;
                case MessageBoxImage.Exclamation: //Warning
                    this.imgUser.Source = Imaging.CreateBitmapSourceFromHIcon(
                    System.Drawing.SystemIcons.Exclamation.Handle,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    break;
                case MessageBoxImage.Hand: //Error, Stop
                    this.imgUser.Source = Imaging.CreateBitmapSourceFromHIcon(
                    System.Drawing.SystemIcons.Error.Handle,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    break;
                case MessageBoxImage.None:
                    this.imgUser.Source = null;
                    break;
                case MessageBoxImage.Question:
                    this.imgUser.Source = Imaging.CreateBitmapSourceFromHIcon(
                    System.Drawing.SystemIcons.Question.Handle,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    break;
                // Reached only for values outside the enum; imgUser then keeps whatever Source it
                // already had.
                default: 
                    break;
            }
        }


        /// <summary>
        /// Makes the buttons of the chosen set visible and, while FlagDefault is true, focuses OK
        /// for OK and OKCancel or Yes for YesNo and YesNoCancel; buttons outside the set keep the
        /// visibility the XAML declares.
        /// </summary>
        private void SwichBtn(MessageBoxButton btn)
        {
            switch (btn)
            {
                case MessageBoxButton.OK:
                    if (this.FlagDefault) { btnOk.Focus(); }
                    this.btnOk.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageBoxButton.OKCancel:
                    if (this.FlagDefault) { btnOk.Focus(); }
                    this.btnOk.Visibility = System.Windows.Visibility.Visible;
                    this.btnCancel.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    if (this.FlagDefault) { btnYes.Focus(); }
                    this.btnYes.Visibility = System.Windows.Visibility.Visible;
                    this.btnNo.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageBoxButton.YesNoCancel:
                    if (this.FlagDefault) { btnYes.Focus(); }
                    this.btnYes.Visibility = System.Windows.Visibility.Visible;
                    this.btnNo.Visibility = System.Windows.Visibility.Visible;
                    this.btnCancel.Visibility = System.Windows.Visibility.Visible;
                    break;
                // An undefined value changes neither visibility nor focus.
                default:
                    break;
            }
        }


        /// <summary>
        /// Lets the user drag the window from any point; DragMove needs the left button held, which
        /// holds here because this handler runs on the left button's press.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each click handler stores its result in the static csGartevelMessageBox.rs and then
        /// closes, so rs is set before the window closes; closing the window any other way leaves
        /// rs at its previous value.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            csGartevelMessageBox.rs = MessageBoxResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            csGartevelMessageBox.rs = MessageBoxResult.Cancel;
            this.Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            csGartevelMessageBox.rs = MessageBoxResult.Yes;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            csGartevelMessageBox.rs = MessageBoxResult.No;
            this.Close();
        }

        /// <summary>
        /// Hover handlers swap a before/after image pair; Hidden rather than Collapsed keeps the
        /// hidden image's layout space, so the button does not resize.
        /// </summary>
        private void btnOk_MouseEnter(object sender, MouseEventArgs e)
        {
            this.imgBeforeConfirm.Visibility = System.Windows.Visibility.Hidden;
            this.imgAfterConfirm.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnOk_MouseLeave(object sender, MouseEventArgs e)
        {
            this.imgBeforeConfirm.Visibility = System.Windows.Visibility.Visible;
            this.imgAfterConfirm.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnCancel_MouseEnter(object sender, MouseEventArgs e)
        {
            this.imgEnserafBefor.Visibility = System.Windows.Visibility.Hidden;
            this.imgEnserafAfter.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnCancel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.imgEnserafBefor.Visibility = System.Windows.Visibility.Visible;
            this.imgEnserafAfter.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnYes_MouseEnter(object sender, MouseEventArgs e)
        {
            this.imgYesBefor.Visibility = System.Windows.Visibility.Hidden;
            this.imgYesAfter.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnYes_MouseLeave(object sender, MouseEventArgs e)
        {
            this.imgYesBefor.Visibility = System.Windows.Visibility.Visible;
            this.imgYesAfter.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnNo_MouseEnter(object sender, MouseEventArgs e)
        {
            this.imgNoBefor.Visibility = System.Windows.Visibility.Hidden;
            this.imgNoAfter.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnNo_MouseLeave(object sender, MouseEventArgs e)
        {
            this.imgNoBefor.Visibility = System.Windows.Visibility.Visible;
            this.imgNoAfter.Visibility = System.Windows.Visibility.Hidden;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Copies only the message body, not the header or the option message.
            Clipboard.SetText(txtMessage.Text );
        }
    }
}
