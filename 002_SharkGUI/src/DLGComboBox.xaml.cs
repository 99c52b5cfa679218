/*
 * Shows a modal window that lists text choices as clickable items and returns the number tied to
 * the clicked one, or -1 if the window closes without a click. Both _ShowDialog overloads build
 * one ComboListBoxItem per entry through CreateComboListBoxItem, which picks a top, middle or
 * bottom template by the item's position. Clicking an item runs HandleInputEvents, which copies
 * the item's Index into m_Result and closes the window, so ShowDialog returns and the caller gets
 * that value.
 */
namespace SharkGUI
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System;

    /// <summary>
    /// Interaction logic for DLGComboBox.xaml
    /// </summary>
    public partial class DLGComboBox : Window
    {
        #region "Constructor"
        #region "Constructor"
        public DLGComboBox()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Each item's Index is its position as returned by Items.Add, so with ["A","B","C"] in an
        /// empty list box, clicking "C" returns 2.
        /// </summary>
        public int _ShowDialog( MainWindow Win, List<string> Msg )
        {
 
            this.Owner = Win;
            int i = 0;
            // Stays SINGLE only when there is one item; SINGLE gets no template in
            // CreateComboListBoxItem, so that row keeps the default ListBoxItem look.
            LISTLOCATION loc = LISTLOCATION.SINGLE;

            foreach ( string msg in Msg )
            {
                // Positions are set only for two or more items: with three, i=0 gets FIRST, i=1
                // gets MIDDLE and i=2 gets LAST; with two, the items get FIRST and LAST.
                if ( Msg.Count > 1 )
                {
                    if ( i == 0 )
                    {
                        loc = LISTLOCATION.FIRST;
                    }
                    else if ( i == Msg.Count - 1 )
                    {
                        loc = LISTLOCATION.LAST;
                    }
                    else
                    {
                        loc = LISTLOCATION.MIDDLE;
                    }
                }
               
                ComboListBoxItem lbxItm1 = CreateComboListBoxItem(msg, loc);
                lbxItm1.Index = lstbxMenu.Items.Add( lbxItm1 );
                i++;
            }
            // Blocks until HandleInputEvents closes the window or the user closes it, in which
            // case m_Result keeps -1.
            ShowDialog();
            return m_Result;
        }
        /// <summary>
        /// Returns the dictionary key of the clicked entry rather than its position, e.g.
        /// {10:"Yes", 20:"No"} returns 20 for "No"; top-to-bottom order follows the dictionary's
        /// enumeration order.
        /// </summary>
        public int _ShowDialog( MainWindow Win, Dictionary<int, string> Msg )
        {

            this.Owner = Win;
            int i = 0;
            LISTLOCATION loc = LISTLOCATION.SINGLE;

            foreach ( KeyValuePair<int, string> msg in Msg )
            {
                if ( Msg.Count > 1 )
                {
                    if ( i == 0 )
                    {
                        loc = LISTLOCATION.FIRST;
                    }
                    else if ( i == Msg.Count - 1 )
                    {
                        loc = LISTLOCATION.LAST;
                    }
                    else
                    {
                        loc = LISTLOCATION.MIDDLE;
                    }
                }

                ComboListBoxItem lbxItm1 = CreateComboListBoxItem( msg.Value, loc );
                lstbxMenu.Items.Add( lbxItm1 );
                // Overwrites the default -1 Index with the key, after the item is already added.
                lbxItm1.Index = msg.Key;
                i++;
            }
            ShowDialog();
            return m_Result;
        }

        private ComboListBoxItem CreateComboListBoxItem(string txt, LISTLOCATION loc)
        {
            var ret = new ComboListBoxItem();
            switch (loc)
            {
                case LISTLOCATION.FIRST:
                    ret.Template = (ControlTemplate)FindResource("TopComboBoxItemTemplate");
                    break;
                case LISTLOCATION.LAST:
                    ret.Template = (ControlTemplate)FindResource("BottomComboBoxItemTemplate");
                    break;
                case LISTLOCATION.MIDDLE:
                    ret.Template = (ControlTemplate)FindResource("MiddleComboBoxItemTemplate");
                    break;
            }
            ret.HorizontalAlignment = HorizontalAlignment.Center;
            // The Preview (tunneling) event reaches the item even when the click lands on its
            // inner Label, so the whole row acts as a button.
            ret.PreviewMouseLeftButtonDown += lbxItm1_MouseLeftButtonDown;

            var label = new Label();
            label.VerticalAlignment = VerticalAlignment.Center;
            label.FontSize = 16;

            label.Content = txt;

            // Kept so LabelName can read or replace the shown text later.
            ret.lblLabelName = label;

            ret.Content = label;
            return ret;
        }
        #endregion

        #region "Event Handlers"

        private void lbxItm1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HandleInputEvents(sender, e);
        }
        private void lbxItm1_TouchDown(object sender, TouchEventArgs e)//Unused
        {
            HandleInputEvents(sender, e);
        }

        /// <summary>
        /// The cast holds for the handler that CreateComboListBoxItem attaches; any other sender
        /// type would throw here.
        /// </summary>
        private void HandleInputEvents( object sender, InputEventArgs e )
        {
            m_Result = ( (ComboListBoxItem) sender ).Index;
            Close();
        }

        /// <summary>
        /// -1 is what callers get when no item was clicked.
        /// </summary>
        private int m_Result=-1;
        
        #endregion

    }

    /// <summary>
    /// A list item that carries its own Index, separate from its position in the list, plus a
    /// reference to the Label showing its text.
    /// </summary>
    class ComboListBoxItem : ListBoxItem
    {
        #region "Properties"
        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        private int m_Index=-1;

        public Label lblLabelName
        {
            get { return m_lblLabelName; }
            set { m_lblLabelName = value; }
        }

        public string LabelName
        {
            // Throws if lblLabelName was never set; CreateComboListBoxItem always sets it.
            get { return (string)m_lblLabelName.Content; }
            set { m_lblLabelName.Content = value; }
        }

        private Label m_lblLabelName;
        #endregion
    }
}
