/*
 * Event data wrapping one public, writable user-data reference, which stays null when the
 * parameterless constructor is used.
 */
using System;

namespace SharkGUI
{
    public class ShowDLGUserEmailEventArgs : EventArgs
    {
        public UserData _data;
        public ShowDLGUserEmailEventArgs()
        {
            _data = null;
        }

        public ShowDLGUserEmailEventArgs(UserData data)
        {
            _data = data;
        }
        
    }

}
