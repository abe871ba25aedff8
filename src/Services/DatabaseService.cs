using System;
using System.IO;
using Nortabex.Databases;

namespace Nortabex
{
    /// <summary>
    /// Contains all databases needed to the app
    /// </summary>
    public class DatabaseService
    {
        /// <summary>
        /// Represents children database
        /// </summary>
        static ChildrenDatabase childrenDatabase;
        /// <summary>
        /// Represents databases that save diaper timers
        /// </summary>
        static DiaperTimersDatabase _diaperTimersDatabase;

        /// <summary>
        /// Represents databases that save wash machine timers
        /// </summary>
        static WashMachineTimersDatabase washMachineTimersDatabase;

        /// <summary>
        /// Represents databases that stores notifications
        /// </summary>
        static NotificationsDatabase notificationsDatabase;

        /// <summary>
        /// Represents databases that save children. Children can hold multiple diaper timers
        /// </summary>
        /// <value>Represents children database</value>
        public static ChildrenDatabase ChildrenDatabase
        {
            get
            {
                // Built on first read only; every later read returns this same shared instance.
                if (childrenDatabase == null)
                {
                    // The file sits under LocalApplicationData; renaming it would leave earlier
                    // data in the old file unread.
                    childrenDatabase = new ChildrenDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "children.db3"));
                }
                return childrenDatabase;
            }
        }

        /// <summary>
        /// Represents databases that save diaper timers
        /// </summary>
        /// <value>Represents databases that save diaper timers</value>
        public static DiaperTimersDatabase DiaperTimersDatabase
        {
            get
            {
                // Same lazy pattern: one instance for the whole app, created on first use.
                if (_diaperTimersDatabase == null)
                {
                    // Keep this file name exactly as written; any change opens a different file,
                    // and timers saved earlier would no longer be found.
                    _diaperTimersDatabase =
                      new DiaperTimersDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "diperTimers.db3"));
                }

                return _diaperTimersDatabase;
            }
        }
      

        /// <summary>
        /// Represents databases that save wash machine timers
        /// </summary>
        /// <value>Represents databases that save wash machine timers</value>
        public static WashMachineTimersDatabase WashMachineTimersDatabase
        {
            get
            {
                // Same lazy pattern: created once, then reused by every caller.
                if (washMachineTimersDatabase == null)
                {
                    washMachineTimersDatabase =
                       new WashMachineTimersDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "washMachineTimers.db3"));
                }

                return washMachineTimersDatabase;
            }
        }
        
        
        /// <summary>
        /// Represents databases that stores notifications
        /// </summary>
        /// <value>Represents databases that stores notifications</value>
        public static NotificationsDatabase NotificationsDatabase
        {
            get
            {
                // Same lazy pattern; notifications live in their own separate file.
                if (notificationsDatabase == null)
                {
                    notificationsDatabase = new NotificationsDatabase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "notifications.db3"));
                }
                return notificationsDatabase;
            }
        }
    }
}
