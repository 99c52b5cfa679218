/******************************************************************************
* This class implements the Message Box functionality    
* 
* 
* ***************************************************************************
*/

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SharkGUI
{
    /// <summary>
    /// Interaction logic for DLGMessageBox
    /// </summary>
    public partial class DLGMessageBox : Window
    {
        #region Local Data
        /// <summary>
        /// Defaults to None, which is what the caller receives if the window is closed without a
        /// button click.
        /// </summary>
        private MessageBoxResult m_Result;
#endregion //Local Data

        #region Constructor
        /// <summary>
        /// Default construct  Message Box
        /// </summary>
        public DLGMessageBox()
        {
            this.InitializeComponent();
            // The default layout is Yes/No; btnCancel keeps whatever visibility the XAML gives it.
            btnYes.Visibility = System.Windows.Visibility.Visible;
            btnNo.Visibility = System.Windows.Visibility.Visible;
            btnOk.Visibility = System.Windows.Visibility.Hidden;


        }
        /// <summary>
        /// Constructor to display only the needed buttons
        /// </summary>
        /// <param name="MsgBoxBtn"></param>

        public DLGMessageBox(MessageBoxButton MsgBoxBtn)
        {
           
            this.InitializeComponent();
            // Any other MessageBoxButton value leaves the visibility set by the XAML unchanged.
            if (MsgBoxBtn == MessageBoxButton.OK)
            {
                btnYes.Visibility = System.Windows.Visibility.Hidden;
                btnNo.Visibility = System.Windows.Visibility.Hidden;
                btnOk.Visibility = System.Windows.Visibility.Visible;

            }
            if (MsgBoxBtn == MessageBoxButton.OKCancel)
            {
                // With OKCancel only Cancel is made visible, and the OK button is hidden.
                btnYes.Visibility = System.Windows.Visibility.Hidden;
                btnNo.Visibility = System.Windows.Visibility.Hidden;
                btnOk.Visibility = System.Windows.Visibility.Hidden;
                btnCancel.Visibility = System.Windows.Visibility.Visible;
            }
        }
#endregion //Constructor

        #region Overloaded Display Dialog Functions.

        /// <summary>
        /// Simple Display Dialog Function
        /// </summary>
        /// <param name="Win"></param>
        /// <param name="Msg"></param>
        /// <returns></returns>
        public MessageBoxResult _ShowDialog(MainWindow Win, string Msg)
        {
            // Set the Owner for this window
            Owner = Win;

            // Limit the number of characters in a line to 40
            int MaxLenLine = 40;


            string strlines = Msg;
            // Wraps the message at spaces into lines of at most 40 characters. A word longer than
            // 40 characters is cut at 40. A message of exactly 40 characters or fewer is shown as
            // is. A null message throws here.
            if (Msg.Length > MaxLenLine)
            {
                strlines = "";
                while (Msg.Length > MaxLenLine)
                {
                    // The +1 keeps the trailing space on the current line. If there is no space,
                    // LastIndexOf returns -1, which becomes 0 and falls through to a hard cut.
                    int spaceCharoffset = Msg.Substring(0, MaxLenLine).LastIndexOf(" ") + 1;
                    if (spaceCharoffset == 0)
                    {
                        spaceCharoffset = MaxLenLine;
                    }
                    // For example, a 50-character message whose last space within the first 40
                    // characters is at index 30 gives a first line of 31 characters and leaves 19
                    // to carry over.
                    string strLine = Msg.Substring(spaceCharoffset, Msg.Length - spaceCharoffset);
                    strlines = strlines + Msg.Substring(0, spaceCharoffset) + "\n";
                    Msg = strLine;
                }
                // Adds the remainder with no trailing newline, so the text never ends in an empty
                // line.
                if (Msg.Length > 0)
                {
                    strlines = strlines + Msg;
                }
            }

            txtBxMsg.Text = strlines;

            // Any exception thrown by ShowDialog, such as one raised when the owner is not shown,
            // is swallowed, and the current m_Result is returned.
            try
            {
                this.ShowDialog();
            }
            catch { }

            // This overload does not reset m_Result, so reusing an instance can return the
            // previous answer if the window is closed without a click.
            return m_Result;
        }
        /// <summary>
        /// Overloaded Show Dialog with Center Offset.
        /// </summary>
        /// <param name="Win"></param>
        /// <param name="Msg"></param>
        /// <param name="CenterOffsetX"></param>
        /// <param name="CenterOffsetY"></param>
        /// <returns></returns>
        public MessageBoxResult _ShowDialog(MainWindow Win, string Msg, double CenterOffsetX, double CenterOffsetY)
        {

            // Set the Owner for this window
            Owner = Win;
            // Centres the dialog on the owner, then shifts it by the offsets. This uses Height and
            // Width, so those must be set in the XAML, because NaN would make Top and Left NaN.
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Top = Owner.Top + Owner.Height / 2 - this.Height / 2 + CenterOffsetY;
            this.Left = Owner.Left + Owner.Width / 2 - this.Width / 2 + CenterOffsetX;

            // This overload does not wrap the text, and unlike the others it lets an exception
            // from ShowDialog propagate.
            txtBxMsg.Text = Msg;

            this.ShowDialog();

            return m_Result;
        }
        /// <summary>
        /// Overloaded Display Dialog with the Font Specified
        /// </summary>
        /// <param name="Win"></param>
        /// <param name="Msg"></param>
        /// <param name="FontSize"></param>
        /// <returns></returns>
        public MessageBoxResult _ShowDialog(MainWindow Win, string Msg, double FontSize)
        {
            // Set the Owner for this window
            Owner = Win;
            // No wrapping is applied here, so long lines rely on the text box layout.
            txtBxMsg.FontSize = FontSize;
            txtBxMsg.Text = Msg;

            try
            {
                this.ShowDialog();
            }
            catch { }

            return m_Result;
        }
        /// <summary>
        /// Overloaded Show Dialog, With Offsets and Font
        /// </summary>
        /// <param name="Win"></param>
        /// <param name="Msg"></param>
        /// <param name="FontSize"></param>
        /// <param name="CenterOffsetX"></param>
        /// <param name="CenterOffsetY"></param>
        /// <returns></returns>
        public MessageBoxResult _ShowDialog(MainWindow Win, string Msg, double FontSize, double CenterOffsetX, double CenterOffsetY)
        {
            // Set the Owner for this window
            Owner = Win;
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Top = Owner.Top + Owner.Height / 2 - this.Height / 2 + CenterOffsetY;
            this.Left = Owner.Left + Owner.Width / 2 - this.Width / 2 + CenterOffsetX;

            txtBxMsg.FontSize = FontSize;
            txtBxMsg.Text = Msg;

            // Initilize the Result
            m_Result = MessageBoxResult.None;

            try
            {
                this.ShowDialog();
            }
            catch { }

            return m_Result;
        }

        #endregion //Overloaded Show Dialog

        #region Event Handlers

        /// <summary>
        /// Mouse Down move, to drag the window.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, which holds in this handler.
            this.DragMove();
        }
        /// <summary>
        /// Click Yes
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // The result is stored before Close so that the pending ShowDialog call returns it.
            m_Result = MessageBoxResult.Yes;
            this.Close();
        }
        /// <summary>
        /// Click No
        /// </summary>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            m_Result = MessageBoxResult.No;
            this.Close();
        }
        /// <summary>
        /// Click Ok
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            m_Result = MessageBoxResult.OK;
            this.Close();
        }
        /// <summary>
        /// Click Cancel
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_Result = MessageBoxResult.Cancel;
            this.Close();
        }
#endregion //Event Handlers  
    }
}
