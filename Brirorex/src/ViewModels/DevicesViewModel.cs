/*
 * Holds the 3D devices shown in the viewport and keeps a shared Model3DGroup in step with them:
 * every add or remove on Devices is mirrored into BaseModel on the UI thread, and each added
 * device gets a timeout handler that stops and removes it. Devices arrive through the add
 * commands, and incoming messages go through HandleMessage, which passes them to the collection on
 * the UI thread along with the current theme. A thread-pool timer asks every device to refresh its
 * properties every 100 ms, again through the dispatcher. Theme and viewport-enable changes are
 * pushed to each existing device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Brirorex.Helpers;
using Brirorex.Models;
using Brirorex.Models.DeviceData;
using PropertyChanged;


namespace Brirorex.ViewModels
{
    public class DevicesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set to the most recently constructed instance, so creating a second one replaces what
        /// other code sees.
        /// </summary>
        public static DevicesViewModel Singleton { get; private set; }

        public Device3DCollection Devices
        {
            get => devices;
            set
            {
                if (Equals(devices, value)) return;
                devices = value;
                OnPropertyChanged();
            }
        }
        public Model3DGroup BaseModel
        {
            get => baseModel;
            set
            {
                if (Equals(baseModel, value)) return;
                baseModel = value;
                OnPropertyChanged();
            }
        }

        public bool ViewPort3dEnabled
        {
            get => viewPort3dEnabled;
            set
            {
                if (viewPort3dEnabled == value) return;
                // The flag is applied to every current device before being stored; devices added
                // later are not touched by this setter.
                foreach (Device3D_base device in Devices)
                {
                    device.View3DEnabled = value;
                }
                viewPort3dEnabled = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<string> Themes
        {
            get => themes;
            private set
            {
                if (Equals(themes, value)) return;
                themes = value;
                OnPropertyChanged();
            }
        }
        public int SlidingWindowSampleWidth
        {
            get => slidingWindowSampleWidth;
            set
            {
                if (slidingWindowSampleWidth == value) return;
                slidingWindowSampleWidth = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This private backing property raises notifications for both Theme and itself, so
        /// bindings on Theme update even when only this is assigned.
        /// </summary>
        private string theme
        {
            get => theme_;
            set
            {
                if (string.Equals(theme_, value, StringComparison.Ordinal)) return;
                theme_ = value;
                OnPropertyChanged(nameof(Theme));
                OnPropertyChanged(nameof(theme));
            }
        }

        public string Theme
        {
            get => theme;
            set
            {
                // Uses ordinal, case-sensitive comparison, so "normal" counts as a change from
                // "Normal".
                if (string.Equals(Theme, value, StringComparison.Ordinal)) return;
                theme = value;
                // Every existing device gets the new theme; new devices pick it up from the theme
                // field when they are created.
                foreach (var device in Devices)
                {
                    device.ModelTheme = value;
                }
                OnPropertyChanged();
            }
        }


        public ICommand AddNewAnimatedSensorCommand { get; }
        public ICommand AddNewSimulatedSensorCommand { get; }

        public ICommand DeviceOptionsCommand { get;  }
        public ICommand DeviceRemoveCommand { get;  }

        #region Events
        #endregion

        Device3DCollection devices = new Device3DCollection();
        #region Fields
        Model3DGroup baseModel = new Model3DGroup();
        bool viewPort3dEnabled = true;
        int slidingWindowSampleWidth = 100;
        /// <summary>
        /// Default theme; it matches the first entry added to Themes.
        /// </summary>
        string theme_ = "Normal";
        ObservableCollection<string> themes;
        System.Threading.Timer DeviceRenderTimer;
        #endregion

        #region INotifyPropertyChanged implementation        
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public DevicesViewModel()
        {
            Singleton = this;

            Themes = new ObservableCollection<string>();
            Themes.Add("Normal");
            Themes.Add("Fast");
            Themes.Add("Pcb Normal");
            Themes.Add("Pcb Fast");


            DeviceOptionsCommand = new RelayCommand<Device3D_base>((Device3D_base sender) =>
            {
                Console.WriteLine("options: "+ sender);
            }, (Device3D_base sender) =>
            {
                return true;
            }
            );

            // The device is stopped before removal, and the removal then reaches the
            // CollectionChanged handler, which takes its model out of BaseModel.
            DeviceRemoveCommand = new RelayCommand<Device3D_base>((Device3D_base sender) =>
            {
                sender.Stop();
                Devices.Remove(sender);
            }, (Device3D_base sender) =>
            {
                return true;
            }
            );

            AddNewAnimatedSensorCommand = new RelayCommand(() =>
            {
                // The Uid is drawn from a fresh Random in the range 1000 to 19999; if two devices
                // share one, FindDeviceFromId returns the first.
                Device3DAnimated new_device = new Device3DAnimated((uint)new Random().Next(1000, 20000), theme);
                // Messages raised by the device go through HandleMessage, the same public entry
                // point other callers use.
                new_device.OnMessageRecieved += (object s, IDeviceMessage msg)=> {
                    HandleMessage(msg);
                };
                Devices.Add(new_device);

            }, () =>
            {
                return true;
            });
            AddNewSimulatedSensorCommand = new RelayCommand(() =>
            {
                Device3DSimulated new_device = new Device3DSimulated((uint)new Random().Next(1000, 20000), theme);
                new_device.OnMessageRecieved += (object s, IDeviceMessage msg) => {
                    HandleMessage(msg);
                };
                Devices.Add(new_device);

            }, () =>
            {
                return true;
            });

            Devices.CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) => {
                // The change may be raised on any thread, so BaseModel updates are queued to the
                // UI thread; a Move or Replace supplies both NewItems and OldItems and runs
                // through both branches.
                Application.Current.Dispatcher.InvokeAsync(() => { 
                    if (e.NewItems != null)
                    {
                        foreach (Device3D_base newDevice in e.NewItems)
                        {
                            Console.WriteLine("Adding: " + newDevice);
                            BaseModel.Children.Add(newDevice.Model);
                            // The timeout handler removes the device from Devices, which re-enters
                            // this handler with OldItems and removes its model.
                            newDevice.OnTimeOut += (object se, EventArgs ev) => {
                                newDevice.Stop();
                                this.Devices.Remove(newDevice);
                            };
                        }
                    }
                    if (e.OldItems != null)
                    {
                        foreach (Device3D_base oldDevice in e.OldItems)
                        {
                            Console.WriteLine("Removing: " + oldDevice);
                            BaseModel.Children.Remove(oldDevice.Model);
                        }
                    }
                });
            };

            // Refreshes device properties every 100 ms starting at once; the timer ticks on a
            // thread-pool thread and hands the refresh to the UI thread.
            DeviceRenderTimer = new Timer(DevicePropertyUpdater, null, 0, 100);
        }

        private void DevicePropertyUpdater(Object state)
        {
            // Devices are added and removed on the UI thread, so they are read there too.
            Application.Current?.Dispatcher.InvokeAsync(() =>
            {
                // Checking Count on each pass tolerates an empty collection, and null entries are
                // skipped.
                for (int i = 0; i < Devices.Count; i++)
                {
                    Devices[i]?.RefreshProperties();
                }
            });
        }
        /// <summary>
        /// Linear search returning the first device whose Uid equals uid, or null when none
        /// matches.
        /// </summary>
        public Device3D_base FindDeviceFromId(uint uid)
        {
            Device3D_base device = null;

            foreach (Device3D_base d in Devices)
            {
                if(d.Uid == uid)
                {
                    device = d;
                    break;
                }
            }

            return device;
        }
        public void HandleMessage(IDeviceMessage message)
        {
            //**************dispatch to ui thread!!
            if(Application.Current != null)
            {
                // With no Application the message is silently dropped; otherwise
                // Devices.HandleMessage runs later on the UI thread, using the theme current at
                // that moment rather than at call time.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Devices.HandleMessage(message, Theme);
                });
            }
        }
    }
}
