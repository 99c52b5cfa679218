/*
 * A single shared list of users that notifies listeners through UpdateUsers after Initialize,
 * deletion, copy or an explicit forceUpdate. Plain List methods such as Add change the list
 * without raising the event.
 */
using System;
using System.Collections.Generic;


namespace SharkGUI
{
    public class UserEmail : List<UserData>
    {
        public event UpdateUserEmailEventHandler UpdateUsers;
        private static UserEmail instance;

        private UserEmail()
        {
        }

        public static UserEmail Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserEmail();
                }
                return instance;
            }
        }

        public void Initialize(bool isTest)
        {
            if(isTest)
            {
                int testSize = 3;
                // Sample users are added only when the count is not already three. A list holding
                // one user gets three more, ending at four.
                if (instance.Count != testSize)
                {
                    for (int i = 0; i < testSize; i++)
                    {
                        this.Add(new UserData(String.Format("User #{0}", i), String.Format("User#{0}@here.com", i)));
                    }

                }
                // Raised without a null check, so a handler must be attached before
                // Initialize(true), forceUpdate, DeleteUser or CopyUser runs.
                UpdateUsers(this);
            }

        }

        public void forceUpdate()
        {
            UpdateUsers(this);
        }

        public void DeleteUser(UserData data)
        {
            // Remove returns false when the user is absent, but the event is raised either way.
            this.Remove(data);
            UpdateUsers(this);
        }

        public void CopyUser(UserData data)
        {
            UpdateUsers(this);
        }

        public UserData GetUserData(int idx)
        {
            // idx must lie in 0 to Count - 1, otherwise the list indexer throws
            // ArgumentOutOfRangeException.
            return this[idx];
        }
    }
}
