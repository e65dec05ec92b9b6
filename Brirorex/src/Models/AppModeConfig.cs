/*
 * Holds the app's network mode (server, client or local) together with a UDP server address and
 * two ports, and raises PropertyChanged so bound views follow every change. Mode is the only
 * stored selection. IsServer, IsClient and IsLocal are computed from it, and each one lets a
 * toggle-style control pick that mode. Load copies the application settings into these properties,
 * and Save writes them back and persists them. The settings keep two flags rather than the mode,
 * so Local is stored as both flags being false.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;

namespace Brirorex.Models
{
    public class AppModeConfig : INotifyPropertyChanged
    {
        public enum AppMode
        {
            Server,
            Client,
            Local
        }

        // basic INPC implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Local stays the mode until Load or a binding changes it.
        /// </summary>
        private AppMode _mode = AppMode.Local;
        public AppMode Mode
        {
            get => this._mode;
            set
            {
                if (this._mode == value)
                {
                    return;
                }
                this._mode = value;

                // All three flag properties are computed from Mode, so each one gets its own
                // notification here; without these calls, controls bound to the flags would keep
                // showing the old mode.
                OnPropertyChanged(nameof(Mode));
                OnPropertyChanged(nameof(IsServer));
                OnPropertyChanged(nameof(IsClient));
                OnPropertyChanged(nameof(IsLocal));
            }
        }

        public bool IsServer
        {
            get => Mode == AppMode.Server;
            set
            {
                if (IsServer == value)
                    return;

                // Setting a flag to false never changes Mode, so a mode is left only by choosing
                // another one. For example, IsServer = false while in Server keeps Server, and the
                // notification makes a bound control read back true.
                if (value == true)
                    Mode = AppMode.Server;

                OnPropertyChanged(nameof(IsServer));
            }
        }

        public bool IsClient
        {
            get => Mode == AppMode.Client;
            set
            {
                if (IsClient == value)
                    return;

                if (value == true)
                    Mode = AppMode.Client;

                OnPropertyChanged(nameof(IsClient));
            }
        }

        public bool IsLocal
        {
            get => Mode == AppMode.Local;
            set
            {
                if (IsLocal == value)
                    return;

                if (value == true)
                    Mode = AppMode.Local;

                OnPropertyChanged(nameof(IsLocal));
            }
        }

        private string _serverIpAddress = "127.0.0.1";
        public string ServerIpAddress
        {
            get => this._serverIpAddress;
            set
            {
                if (string.Equals(this._serverIpAddress, value, StringComparison.Ordinal))
                {
                    return;
                }

                // IPAddress.Parse throws on text that is not an address and on null; the empty
                // catch then leaves the previous address in place.
                try
                {
                    // try to parse the ip address
                    IPAddress _ = IPAddress.Parse(value);

                    // if successful, set it
                    this._serverIpAddress = value;
                }
                catch
                { }

                // This is raised even when parsing failed, so a bound text box re-reads and shows
                // the address that was kept.
                OnPropertyChanged(nameof(ServerIpAddress));
            }
        }

        /// <summary>
        /// Both ports are 0 until Load or a binding sets them.
        /// </summary>
        private UInt16 _serverPort;
        public UInt16 ServerPort
        {
            get => this._serverPort;
            set
            {
                if (this._serverPort == value)
                {
                    return;
                }
                this._serverPort = value;

                OnPropertyChanged(nameof(ServerPort));
            }
        }

        private UInt16 _clientPort;
        public UInt16 ClientPort
        {
            get => this._clientPort;
            set
            {
                if (this._clientPort == value)
                {
                    return;
                }
                this._clientPort = value;

                OnPropertyChanged(nameof(ClientPort));
            }
        }

        public AppModeConfig()
        {
            // default ctor
        }

        /// <summary>
        /// Loads the settings from settings.settings
        /// </summary>
        public void Load()
        {
            ServerIpAddress = Brirorex.Properties.Settings.Default.udpServerIp;
            ServerPort = Brirorex.Properties.Settings.Default.udpServerPort;
            ClientPort = Brirorex.Properties.Settings.Default.udpClientPort;

            AppMode mode = AppMode.Local;
            // The server flag is tested first, so if both stored flags are true the mode becomes
            // Server; if both are false it stays Local.
            if (Properties.Settings.Default.udpServerEnabled)
                mode = AppMode.Server;
            else if (Properties.Settings.Default.udpClientEnabled)
                mode = AppMode.Client;


            Mode = mode;
        }

        /// <summary>
        /// Saves the current settings to settings.settings
        /// </summary>
        public void Save()
        {
            // Local is written as both flags false, which Load maps back to Local.
            Brirorex.Properties.Settings.Default.udpServerEnabled = IsServer;
            Brirorex.Properties.Settings.Default.udpClientEnabled = IsClient;
            Brirorex.Properties.Settings.Default.udpServerIp = ServerIpAddress;
            Brirorex.Properties.Settings.Default.udpServerPort = ServerPort;
            Brirorex.Properties.Settings.Default.udpClientPort = ClientPort;
            // Without this call the assignments above stay in memory only and are not persisted.
            Brirorex.Properties.Settings.Default.Save();
        }
    }
}
