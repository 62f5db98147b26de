/*
 * Shows a tooltip-style message by setting the given text as the data context for the markup's
 * bindings.
 */
using System.Windows.Controls;

namespace JallaTia.WpfClasses.GartevelMessageBox
{
    /// <summary>
    /// Interaction logic for ucToolTipMessage.xaml
    /// </summary>
    public partial class ucToolTipMessage : UserControl
    {
        public ucToolTipMessage(string _message)
        {
            InitializeComponent();
            DataContext = _message;
        }


    }
}
