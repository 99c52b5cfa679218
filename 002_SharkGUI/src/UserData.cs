/*
 * Holds one user's name, address and an on/off flag for each alert. The constructor adds every
 * declared AlertsEnum member with the value true, so a new user starts with all alerts on and
 * getAlert finds any declared member.
 */
using System;
using System.Collections.Generic;

namespace SharkGUI
{
    public class UserData
    {
        private String _Name;
        private String _Email;

        private Dictionary<AlertsEnum, bool> _Alerts = new Dictionary<AlertsEnum, bool>();

        public UserData(String name, String email)
        {
            this._Name = name;
            this._Email = email;
            foreach(AlertsEnum key in Enum.GetValues(typeof(AlertsEnum)))
            {
                _Alerts.Add(key, true);
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }

        public string Email
        {
            get
            {
                return _Email;
            }

            set
            {
                _Email = value;
            }
        }

        public Boolean getAlert(AlertsEnum alert)
        {
            // A value outside the declared members, such as a cast integer, throws
            // KeyNotFoundException.
            return _Alerts[alert];
        }

        public void setAlert(AlertsEnum alert, bool en)
        {
            // Indexer assignment replaces an existing flag or adds a missing key, so it does not
            // throw on an absent key.
            _Alerts[alert] = en;
        }
    }
}
