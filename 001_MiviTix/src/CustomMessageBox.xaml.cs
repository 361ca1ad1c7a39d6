/*
 * Shows a message window whose header, text, Cancel button and error image are set from the
 * constructor arguments, and records in isOkClicked whether OK or Return (true) or Cancel or the
 * close mark (false) closed it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiviTix
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Starts false, so a close by any other route reads the same as Cancel.
        /// </summary>
        public bool isOkClicked;

        public CustomMessageBox(string message,bool IsCancelButtonShow , bool errorImageMessage, string titleHeader)
        {
            InitializeComponent();
            this.messageShow.Text = message;
            // Hidden keeps the button's layout space, unlike the image below, which Collapsed
            // removes from layout.
            this.btnCancel.Visibility = IsCancelButtonShow ? Visibility.Visible : Visibility.Hidden;
            this. MessageboxHeader.Text = titleHeader;
            this.messageImage.Visibility = errorImageMessage ? Visibility.Visible : Visibility.Collapsed;
            this.KeyDown += CustomMessageBox_KeyDown;
        }

        private void CustomMessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return takes the same path as clicking OK.
            if(e.Key== Key.Return)
            {

                btnOk_Click(sender, e);
            }
        }

        private void CloseMark_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The close mark closes on press and counts as Cancel.
            this.isOkClicked = false;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.isOkClicked = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isOkClicked = false;
            this.Close();
        }

        private void customessagebox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                this.DragMove();
        }
    }
}
