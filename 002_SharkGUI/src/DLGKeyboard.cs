/*
 * An on-screen keyboard dialog collects text from button presses and hands it back to the window
 * that opened it. A caller passes its window, and optionally some starting text, to _Show. _Show
 * lays the dialog over that window, blocks in ShowDialog and returns the text that the Return key
 * stored. Three key sets (letters, numbers and signs) share one area. The Show...Keyboard methods
 * toggle their visibility, and each switch handler calls all three so that one set is visible.
 * Typing keys append the text of their TextBlock label to output, so the labels set in
 * InitializeKeys, and later changed by Shift, decide what is typed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// DLGKeyboard.xaml 的互動邏輯
/// </summary>
namespace SharkGUI
{
    /// <summary>
    /// DLGKeyboard.xaml 的互動邏輯
    /// </summary>
    public partial class DLGKeyboard : Window
    {
        public DLGKeyboard()
        {
            // InitializeComponent must run first, because it creates the named buttons and the
            // output box that InitializeKeys and the Show methods touch.
            InitializeComponent();
            // Labels are filled in code here, so Key_Click depends on this running before any key
            // can be pressed.
            InitializeKeys();

            // The letter set starts visible. Its Visible call is also what hides the shared
            // punctuation keys and sets the Backspace margin, while the two Hidden calls that
            // follow leave those shared keys alone.
            ShowLetterKeyboard(Visibility.Visible);
            ShowNumberKeyboard(Visibility.Hidden);
            ShowSignKeyboard(Visibility.Hidden);
        }
        /// <summary>
        /// Places the dialog exactly over Win (same left, top and actual size), makes Win its
        /// owner, and blocks until the dialog closes, then returns m_Return.
        /// </summary>
        public string _Show(Window Win)
        {
            this.Owner = Win;
            this.Left = Win.Left;
            // ActualWidth and ActualHeight are Win's rendered size, so the dialog matches what is
            // on screen rather than any size Win requested.
            this.Width = Win.ActualWidth;
            this.Top = Win.Top;
            this.Height = Win.ActualHeight;
            // ShowDialog blocks here until the window closes, either through Close in
            // btnReturn_Click or in any other way.
            this.ShowDialog();
            return m_Return;
        }
        /// <summary>
        /// Works like the other overload, but output starts with txt so the user edits an existing
        /// value. Backspace can remove characters from it, and Return sends the whole edited text
        /// back.
        /// </summary>
        public string _Show(Window Win,string txt)
        {
            this.Owner = Win;
            this.output.Text = txt;
            this.Left = Win.Left;
            this.Width = Win.ActualWidth;
            this.Top = Win.Top;
            this.Height = Win.ActualHeight;
            this.ShowDialog();
            return m_Return;
        }
       
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window for as long as the left button stays down; it is called
            // from the left-button-down event, so the button is pressed when it starts.
            this.DragMove();
        }

        /// <summary>
        /// Sets every letter key, Shift and the switch to the number set to the given visibility.
        /// The shared keys are touched only when showing: the letter layout hides the five
        /// punctuation keys and the switch back to letters, and moves Backspace. Hiding leaves the
        /// shared keys as they are, so whichever set is shown next decides them.
        /// </summary>
        private void ShowLetterKeyboard(Visibility _Visibility)
        {
            btnQ.Visibility = _Visibility;
            btnW.Visibility = _Visibility;
            btnE.Visibility = _Visibility;
            btnR.Visibility = _Visibility;
            btnT.Visibility = _Visibility;
            btnY.Visibility = _Visibility;
            btnU.Visibility = _Visibility;
            btnI.Visibility = _Visibility;
            btnO.Visibility = _Visibility;
            btnP.Visibility = _Visibility;
            btnA.Visibility = _Visibility;
            btnS.Visibility = _Visibility;
            btnD.Visibility = _Visibility;
            btnF.Visibility = _Visibility;
            btnG.Visibility = _Visibility;
            btnH.Visibility = _Visibility;
            btnJ.Visibility = _Visibility;
            btnK.Visibility = _Visibility;
            btnL.Visibility = _Visibility;
            btnZ.Visibility = _Visibility;
            btnX.Visibility = _Visibility;
            btnC.Visibility = _Visibility;
            btnV.Visibility = _Visibility;
            btnB.Visibility = _Visibility;
            btnN.Visibility = _Visibility;
            btnM.Visibility = _Visibility;
            btnShift.Visibility = _Visibility;
            btnSlctNumberKeyboard.Visibility = _Visibility;

            //Function Keys
            if (_Visibility == Visibility.Visible)
            {
                btnSlctLetterKeyboard.Visibility = Visibility.Hidden;
                btnFullStop.Visibility = Visibility.Hidden;
                btnComma.Visibility = Visibility.Hidden;
                btnQuestionMark.Visibility = Visibility.Hidden;
                btnExclamationMark.Visibility = Visibility.Hidden;
                btnApostrophe.Visibility = Visibility.Hidden;
                // Thickness is a struct, so Margin returns a copy. The copy is edited and assigned
                // back, which keeps the other three sides and changes only the left offset to 280.
                Thickness lefthick = btnBackspace.Margin;
                lefthick.Left = 280;
                btnBackspace.Margin = lefthick;
            }
        }
        /// <summary>
        /// Sets the digit and symbol keys, and the switch to the sign set, to the given visibility.
        /// When showing, it also shows the punctuation keys and the switch back to letters, and
        /// sets Backspace's left margin to 270, which is 10 less than in the letter layout.
        /// </summary>
        private void ShowNumberKeyboard(Visibility _Visibility)
        {
            btn1.Visibility = _Visibility;
            btn2.Visibility = _Visibility;
            btn3.Visibility = _Visibility;
            btn4.Visibility = _Visibility;
            btn5.Visibility = _Visibility;
            btn6.Visibility = _Visibility;
            btn7.Visibility = _Visibility;
            btn8.Visibility = _Visibility;
            btn9.Visibility = _Visibility;
            btn0.Visibility = _Visibility;

            btnHyphenMinus.Visibility = _Visibility;
            btnSlash.Visibility = _Visibility;
            btnColon.Visibility = _Visibility;
            btnSemicolon.Visibility = _Visibility;
            btnLeftParenthesis.Visibility = _Visibility;
            btnRightParenthesis.Visibility = _Visibility;
            btnDollar.Visibility = _Visibility;
            btnAmpersand.Visibility = _Visibility;
            btnAtSign.Visibility = _Visibility;
            btnQuotationMark.Visibility = _Visibility;
            btnSlctSignKeyboard.Visibility = _Visibility;

            //Function Keys
            if (_Visibility == Visibility.Visible)
            {
                btnSlctLetterKeyboard.Visibility = Visibility.Visible;
                btnFullStop.Visibility = Visibility.Visible;
                btnComma.Visibility = Visibility.Visible;
                btnQuestionMark.Visibility = Visibility.Visible;
                btnExclamationMark.Visibility = Visibility.Visible;
                btnApostrophe.Visibility = Visibility.Visible;
                Thickness lefthick = btnBackspace.Margin;
                lefthick.Left = 270;
                btnBackspace.Margin = lefthick;
            }
        }
        /// <summary>
        /// Sets the sign keys and the second switch to the number set to the given visibility. When
        /// showing, it shows the same shared punctuation keys as the number layout but leaves
        /// Backspace's margin untouched, so Backspace keeps the left offset set by the last letter
        /// or number layout.
        /// </summary>
        private void ShowSignKeyboard(Visibility _Visibility)
        {
            btnLeftSquareBracket.Visibility = _Visibility;
            btnRightSquareBracket.Visibility = _Visibility;
            btnLeftCurlyBracket.Visibility = _Visibility;
            btnRightCurlyBracket.Visibility = _Visibility;
            btnNumber.Visibility = _Visibility;
            btnPercent.Visibility = _Visibility;
            btnCircumflexAccent.Visibility = _Visibility;
            btnAsterisk.Visibility = _Visibility;
            btnPlus.Visibility = _Visibility;
            btnEqual.Visibility = _Visibility;
            btnLowLine.Visibility = _Visibility;
            btnBackslash.Visibility = _Visibility;
            btnVerticalbar.Visibility = _Visibility;
            btnTilde.Visibility = _Visibility;
            btnLessThan.Visibility = _Visibility;
            btnGreaterThan.Visibility = _Visibility;
            btnEuro.Visibility = _Visibility;
            btnPound.Visibility = _Visibility;
            btnYen.Visibility = _Visibility;
            btnMiddleDot.Visibility = _Visibility;
            btnSlctNumberKeyboard2.Visibility = _Visibility;

            //Function Keys
            if (_Visibility == Visibility.Visible)
            {
                btnSlctLetterKeyboard.Visibility = Visibility.Visible;
                btnFullStop.Visibility = Visibility.Visible;
                btnComma.Visibility = Visibility.Visible;
                btnQuestionMark.Visibility = Visibility.Visible;
                btnExclamationMark.Visibility = Visibility.Visible;
                btnApostrophe.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Writes each key's label from a Unicode code point through char.ConvertFromUtf32. The
        /// label text is what Key_Click appends, so changing a number here changes the character
        /// typed. Every cast assumes the button's Content is a TextBlock; a key with other content
        /// throws an InvalidCastException here.
        /// </summary>
        private void InitializeKeys()
        {
            //Letter Keys
            ((TextBlock)btnQ.Content).Text = char.ConvertFromUtf32(81);
            ((TextBlock)btnW.Content).Text = char.ConvertFromUtf32(87);
            ((TextBlock)btnE.Content).Text = char.ConvertFromUtf32(69);
            ((TextBlock)btnR.Content).Text = char.ConvertFromUtf32(82);
            ((TextBlock)btnT.Content).Text = char.ConvertFromUtf32(84);
            ((TextBlock)btnY.Content).Text = char.ConvertFromUtf32(89);
            ((TextBlock)btnU.Content).Text = char.ConvertFromUtf32(85);
            ((TextBlock)btnI.Content).Text = char.ConvertFromUtf32(73);
            ((TextBlock)btnO.Content).Text = char.ConvertFromUtf32(79);
            ((TextBlock)btnP.Content).Text = char.ConvertFromUtf32(80);
            ((TextBlock)btnA.Content).Text = char.ConvertFromUtf32(65);
            ((TextBlock)btnS.Content).Text = char.ConvertFromUtf32(83);
            ((TextBlock)btnD.Content).Text = char.ConvertFromUtf32(68);
            ((TextBlock)btnF.Content).Text = char.ConvertFromUtf32(70);
            ((TextBlock)btnG.Content).Text = char.ConvertFromUtf32(71);
            ((TextBlock)btnH.Content).Text = char.ConvertFromUtf32(72);
            ((TextBlock)btnJ.Content).Text = char.ConvertFromUtf32(74);
            ((TextBlock)btnK.Content).Text = char.ConvertFromUtf32(75);
            ((TextBlock)btnL.Content).Text = char.ConvertFromUtf32(76);
            ((TextBlock)btnZ.Content).Text = char.ConvertFromUtf32(90);
            ((TextBlock)btnX.Content).Text = char.ConvertFromUtf32(88);
            ((TextBlock)btnC.Content).Text = char.ConvertFromUtf32(67);
            ((TextBlock)btnV.Content).Text = char.ConvertFromUtf32(86);
            ((TextBlock)btnB.Content).Text = char.ConvertFromUtf32(66);
            ((TextBlock)btnN.Content).Text = char.ConvertFromUtf32(78);
            ((TextBlock)btnM.Content).Text = char.ConvertFromUtf32(77);
            //Number Keys
            ((TextBlock)btn1.Content).Text = char.ConvertFromUtf32(49);
            ((TextBlock)btn2.Content).Text = char.ConvertFromUtf32(50);
            ((TextBlock)btn3.Content).Text = char.ConvertFromUtf32(51);
            ((TextBlock)btn4.Content).Text = char.ConvertFromUtf32(52);
            ((TextBlock)btn5.Content).Text = char.ConvertFromUtf32(53);
            ((TextBlock)btn6.Content).Text = char.ConvertFromUtf32(54);
            ((TextBlock)btn7.Content).Text = char.ConvertFromUtf32(55);
            ((TextBlock)btn8.Content).Text = char.ConvertFromUtf32(56);
            ((TextBlock)btn9.Content).Text = char.ConvertFromUtf32(57);
            ((TextBlock)btn0.Content).Text = char.ConvertFromUtf32(48);

            ((TextBlock)btnHyphenMinus.Content).Text = char.ConvertFromUtf32(45);
            ((TextBlock)btnSlash.Content).Text = char.ConvertFromUtf32(47);
            ((TextBlock)btnColon.Content).Text = char.ConvertFromUtf32(58);
            ((TextBlock)btnSemicolon.Content).Text = char.ConvertFromUtf32(59);
            ((TextBlock)btnLeftParenthesis.Content).Text = char.ConvertFromUtf32(40);
            ((TextBlock)btnRightParenthesis.Content).Text = char.ConvertFromUtf32(41);
            ((TextBlock)btnDollar.Content).Text = char.ConvertFromUtf32(36);
            ((TextBlock)btnAmpersand.Content).Text = char.ConvertFromUtf32(38);
            ((TextBlock)btnAtSign.Content).Text = char.ConvertFromUtf32(64);
            ((TextBlock)btnQuotationMark.Content).Text = char.ConvertFromUtf32(34);

            //Function Keys
            ((TextBlock)btnFullStop.Content).Text = char.ConvertFromUtf32(46);
            ((TextBlock)btnComma.Content).Text = char.ConvertFromUtf32(44);
            ((TextBlock)btnQuestionMark.Content).Text = char.ConvertFromUtf32(63);
            ((TextBlock)btnExclamationMark.Content).Text = char.ConvertFromUtf32(33);
            ((TextBlock)btnApostrophe.Content).Text = char.ConvertFromUtf32(39);

            //Sign Keys
            ((TextBlock)btnLeftSquareBracket.Content).Text = char.ConvertFromUtf32(91);
            ((TextBlock)btnRightSquareBracket.Content).Text = char.ConvertFromUtf32(93);
            ((TextBlock)btnLeftCurlyBracket.Content).Text = char.ConvertFromUtf32(123);
            ((TextBlock)btnRightCurlyBracket.Content).Text = char.ConvertFromUtf32(125);
            ((TextBlock)btnNumber.Content).Text = char.ConvertFromUtf32(35);
            ((TextBlock)btnPercent.Content).Text = char.ConvertFromUtf32(37);
            ((TextBlock)btnCircumflexAccent.Content).Text = char.ConvertFromUtf32(94);
            ((TextBlock)btnAsterisk.Content).Text = char.ConvertFromUtf32(42);
            ((TextBlock)btnPlus.Content).Text = char.ConvertFromUtf32(43);
            ((TextBlock)btnEqual.Content).Text = char.ConvertFromUtf32(61);
            ((TextBlock)btnLowLine.Content).Text = char.ConvertFromUtf32(95);
            ((TextBlock)btnBackslash.Content).Text = char.ConvertFromUtf32(92);
            ((TextBlock)btnVerticalbar.Content).Text = char.ConvertFromUtf32(124);
            ((TextBlock)btnTilde.Content).Text = char.ConvertFromUtf32(126);
            ((TextBlock)btnLessThan.Content).Text = char.ConvertFromUtf32(60);
            ((TextBlock)btnGreaterThan.Content).Text = char.ConvertFromUtf32(62);

            //0xFFE5;  YEN SIGN  Sc Pd 0 R <wide> 0x00A5 (¥)
            //0x00B7;  MIDDLE DOT  Po 0 ON 
            //0x20AC;  EURO SIGN  Sc 0 ET   
            //0x00A3;  POUND SIGN  Sc 0 ET   

            ((TextBlock)btnEuro.Content).Text = char.ConvertFromUtf32(8364);
            ((TextBlock)btnPound.Content).Text = char.ConvertFromUtf32(163);
            ((TextBlock)btnYen.Content).Text = char.ConvertFromUtf32(165);
            ((TextBlock)btnMiddleDot.Content).Text = char.ConvertFromUtf32(183);
        }

        /// <summary>
        /// Holds the text that _Show returns. Only btnReturn_Click assigns it, so it stays null
        /// unless Return is what closes the dialog.
        /// </summary>
        String m_Return;

        /// <summary>
        /// Each switch handler calls all three Show methods. Only the Visible call changes the
        /// shared punctuation keys and the Backspace margin, so the order of the two Hidden calls
        /// does not matter. Switching views never changes output.
        /// </summary>
        private void btnSlctNumberKeyboard_Click(object sender, RoutedEventArgs e)
        {
            ShowLetterKeyboard(Visibility.Hidden);
            ShowNumberKeyboard(Visibility.Visible);
            ShowSignKeyboard(Visibility.Hidden);
            return;
        }

        private void btnSlctLetterKeyboard_Click(object sender, RoutedEventArgs e)
        {
            // Showing letters hides the punctuation keys again and puts Backspace's left margin
            // back to 280.
            ShowLetterKeyboard(Visibility.Visible);
            ShowNumberKeyboard(Visibility.Hidden);
            ShowSignKeyboard(Visibility.Hidden);
            return;
        }

        /// <summary>
        /// The sign switch is made visible only by ShowNumberKeyboard, so this view is entered from
        /// the number view and keeps that view's Backspace margin of 270.
        /// </summary>
        private void btnSlctSignKeyboard_Click(object sender, RoutedEventArgs e)
        {
            ShowLetterKeyboard(Visibility.Hidden);
            ShowNumberKeyboard(Visibility.Hidden);
            ShowSignKeyboard(Visibility.Visible);
            return;
        }

        /// <summary>
        /// Appends the clicked button's label text to the end of output, whatever the caret
        /// position. Buttons whose Content is not a TextBlock add nothing. After Shift a key
        /// labelled "q" types "q", so the typed case always follows what the key shows.
        /// </summary>
        private void Key_Click(object sender, RoutedEventArgs e)
        {
            if (((Button)sender).Content is TextBlock)
            {
                String tmp = ((TextBlock)((Button)sender).Content).Text;
                output.AppendText(tmp);
            }
        }

        /// <summary>
        /// Switches the letter keys between upper and lower case; Key_Click types what they show.
        /// </summary>
        private void btnShift_Click(object sender, RoutedEventArgs e)
        {
            foreach (Button key in new Button[] { btnQ, btnW, btnE, btnR, btnT, btnY, btnU, btnI, btnO, btnP,
                btnA, btnS, btnD, btnF, btnG, btnH, btnJ, btnK, btnL, btnZ, btnX, btnC, btnV, btnB, btnN, btnM })
            {
                // Each key is toggled on its own by the case of its first character: "Q" becomes
                // "q" and "q" becomes "Q". Keys that start in the same case therefore stay in step
                // across presses.
                TextBlock label = (TextBlock)key.Content;
                label.Text = char.IsUpper(label.Text[0]) ? label.Text.ToLower() : label.Text.ToUpper();
            }
        }

        private void btnBackspace_Click(object sender, RoutedEventArgs e)
        {
            String tmp = output.Text;
            // Removes the last character, so "abc" becomes "ab". Empty text is left unchanged,
            // since Remove(-1) would throw.
            if (tmp.Length > 0)
            {
                output.Text = tmp.Remove(tmp.Length - 1);
            }
        }

        private void btnSpace_Click(object sender, RoutedEventArgs e)
        {
            // Appends one space at the end of output, the same way Key_Click appends a label,
            // whatever the caret position.
            output.AppendText(" ");
        }

        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            // The text is stored before Close so that _Show, still waiting in ShowDialog, can
            // return it once the window has closed.
            m_Return = output.Text;
            Close();
        }
    }
}
