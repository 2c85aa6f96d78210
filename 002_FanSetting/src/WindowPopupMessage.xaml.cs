using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FanSetting
{
    /// <summary>
    /// The modal error window of MainWindow.ShowPopupMessageWindow. "not support" and "firmware"
    /// show their localized message, and any other cause (an exception's text) is shown as it is.
    /// </summary>
    public partial class WindowPopupMessage : Window
    {
        public WindowPopupMessage(string sCause)
        {
            InitializeComponent();

            // The culture's strings, which MainWindow merged into its resources before any popup.
            Resources.MergedDictionaries.Add(Application.Current.MainWindow.Resources.MergedDictionaries[0]);

            switch (sCause)
            {
                case "not support":
                    Message.SetResourceReference(TextBlock.TextProperty, "MessageApplicationDoNotSupport");
                    break;
                case "firmware":
                    Message.SetResourceReference(TextBlock.TextProperty, "MessageFirmwareFailed");
                    break;
                default:
                    Message.Text = sCause;
                    break;
            }
        }

        private void InfoOK_MouseEnter(object sender, MouseEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_over");
        }

        private void InfoOK_MouseLeave(object sender, MouseEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_normal");
        }

        private void InfoOK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InfoOK.Fill = (ImageBrush)FindResource("button_press");
        }

        private void InfoOK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
