/*
 * Holds launcher state in public fields: the user, VIP list, server status, game size, and local
 * and server versions and dates. Setter methods store a value and then notify subscribers through
 * events. Each event keeps a private multicast delegate that is combined and removed by hand. Each
 * raise checks for null, so a setter called with no subscribers just stores the value. Handlers
 * run synchronously on the thread that called the setter. SaveUser writes the current user name to
 * the config file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MelroLia
{
    public class Settings
    {
        public string User;
        public string[] VIPList;
        public bool ServerOnline;
        public uint GameWidth;
        public uint GameHeight;
        public int LocalVersion;
        public int ServerVersion;
        public string LocalDate;
        public string ServerDate;

        /// <summary>
        /// Static shared instance slot; nothing in this class assigns it.
        /// </summary>
        public static Settings In;
        public delegate void SettingsThreadFinished();
        public delegate void SettingsClientPatchComplete();
        public delegate void SettingsLocalVersionChanged(int version);
        public delegate void SettingsLocalDateChanged(string date);
        public delegate void SettingsServerDateChanged(string date);

        /// <summary>
        /// Backing delegate for ThreadFinished, null until the first handler is added and null
        /// again after the last one is removed.
        /// </summary>
        private SettingsThreadFinished threadFinished;
        public event SettingsThreadFinished ThreadFinished
        {
            add { threadFinished = (SettingsThreadFinished)Delegate.Combine(threadFinished, value); }
            remove { threadFinished = (SettingsThreadFinished)Delegate.Remove(threadFinished, value); }
        }
        private SettingsClientPatchComplete clientPatchComplete;
        public event SettingsClientPatchComplete ClientPatchComplete
        {
            add { clientPatchComplete = (SettingsClientPatchComplete)Delegate.Combine(clientPatchComplete, value); }
            remove { clientPatchComplete = (SettingsClientPatchComplete)Delegate.Remove(clientPatchComplete, value); }
        }
        private SettingsLocalVersionChanged localVersionChanged;
        public event SettingsLocalVersionChanged LocalVersionChanged
        {
            add { localVersionChanged = (SettingsLocalVersionChanged)Delegate.Combine(localVersionChanged, value); }
            remove { localVersionChanged = (SettingsLocalVersionChanged)Delegate.Remove(localVersionChanged, value); }
        }
        private SettingsLocalDateChanged localDateChanged;
        public event SettingsLocalDateChanged LocalDateChanged
        {
            add { localDateChanged = (SettingsLocalDateChanged)Delegate.Combine(localDateChanged, value); }
            remove { localDateChanged = (SettingsLocalDateChanged)Delegate.Remove(localDateChanged, value); }
        }
        private SettingsServerDateChanged serverDateChanged;
        public event SettingsServerDateChanged ServerDateChanged
        {
            add { serverDateChanged = (SettingsServerDateChanged)Delegate.Combine(serverDateChanged, value); }
            remove { serverDateChanged = (SettingsServerDateChanged)Delegate.Remove(serverDateChanged, value); }
        }

        /// <summary>
        /// The field is written before the event fires, so handlers that read LocalVersion see the
        /// new value; SetServerDate and SetLocalDate keep the same order.
        /// </summary>
        public void SetLocalVersion(int version)
        {
            LocalVersion = version;
            if (localVersionChanged != null) localVersionChanged(version); // Fire Event
        }
        public void SetServerDate(string date)
        {
            ServerDate = date;
            if (serverDateChanged != null) serverDateChanged(date); // Fire Event
        }
        public void SetLocalDate(string date)
        {
            LocalDate = date;
            if (localDateChanged != null) localDateChanged(date); // Fire Event
        }
        /// <summary>
        /// Unlike the version and date setters, this one, SetVIPList and SetUser raise no event, so
        /// subscribers are not told of the change.
        /// </summary>
        public void SetServerStatus(bool isOnline)
        {
            ServerOnline = isOnline;
        }
        public void SetVIPList(string[] vips)
        {
            VIPList = vips;
        }
        /// <summary>
        /// Stores nothing and only notifies subscribers, as SetThreadFinished also does.
        /// </summary>
        public void SetClientPatchComplete()
        {
            if (clientPatchComplete != null) clientPatchComplete(); // Fire Event
        }
        public void SetUser(string user)
        {
            User = user;
        }
        public void SetThreadFinished()
        {
            if (threadFinished != null) threadFinished(); // Fire Event
        }
        /// <summary>
        /// Replaces the whole config file with a single line, e.g. a User of abc gives USER=abc; a
        /// null User writes just USER=.
        /// </summary>
        public void SaveUser()
        {
            File.WriteAllText(GLB.ConfigFile, "USER=" + User);
        }
    }
}
