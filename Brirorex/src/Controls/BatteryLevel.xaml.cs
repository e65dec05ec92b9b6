/*
 * A WPF user control that draws a battery as three bars whose visibility follows the Status
 * dependency property. Fixed statuses set the bars at once in OnStatusChanged. Charging and
 * Critical are left to one shared timer that steps a level from empty to full every second and
 * raises NewLevel, which each control passes to the UI dispatcher. Charging fills bars up to that
 * level, and Critical blinks the first bar on even levels. Each bar's visibility is a dependency
 * property whose setter also raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Brirorex.Controls
{
    public partial class BatteryLevel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every BatteryLevel control, so all animated indicators step in unison.
        /// </summary>
        private AnimatedChargingState animState;

        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        public BatteryLevel()
        {
            InitializeComponent();
            animState = AnimatedChargingState.GetInstance();
            // Each control listens while it is loaded, so one taken out of the window is let go;
            // the timer fires on a pool thread, so the handler moves to the UI dispatcher before
            // touching dependency properties, and does nothing when no Application is running.
            AnimatedChargingState.NewLevelEventHandler onNewLevel = (s, level) =>
            {
                Application.Current?.Dispatcher.InvokeAsync(() =>
                {
                    // Other statuses ignore ticks, leaving the bars as OnStatusChanged set them.
                    if (Status == BatteryStatus.Charging)
                    {
                        //fill the bars up to the current animation level
                        BarLevelIndicator = level;
                        // E.g. level bar2 shows bars 1 and 2 and hides bar 3; level empty hides
                        // all three.
                        Bar1Visible = BarLevelIndicator >= BarLevel.bar1 ? Visibility.Visible : Visibility.Hidden;
                        Bar2Visible = BarLevelIndicator >= BarLevel.bar2 ? Visibility.Visible : Visibility.Hidden;
                        Bar3Visible = BarLevelIndicator >= BarLevel.full ? Visibility.Visible : Visibility.Hidden;
                    }
                    else if (Status == BatteryStatus.Critical)
                    {
                        //blink the first bar
                        BarLevelIndicator = level;
                        // The level cycles 0 to 3, so bar 1 shows at 0 and 2 and hides at 1 and 3,
                        // toggling every second.
                        Bar1Visible = (int)BarLevelIndicator % 2 == 0 ? Visibility.Visible : Visibility.Hidden;
                        Bar2Visible = Visibility.Hidden;
                        Bar3Visible = Visibility.Hidden;
                    }
                });
            };
            Loaded += (s, e) => animState.NewLevel += onNewLevel;
            Unloaded += (s, e) => animState.NewLevel -= onNewLevel;
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// Defaults to Unknown; the callback fires only when the value changes, not for the
        /// default.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(BatteryStatus), typeof(BatteryLevel),
        new FrameworkPropertyMetadata(BatteryStatus.Unknown, new PropertyChangedCallback(OnStatusChanged)));

        /// <summary>
        /// XAML and bindings set StatusProperty through SetValue directly and bypass this setter,
        /// so the bar updates live in OnStatusChanged instead.
        /// </summary>
        public BatteryStatus Status
        {
            get { return (BatteryStatus)this.GetValue(StatusProperty); }
            set
            {
                if (Status == value)
                    return;
                this.SetValue(StatusProperty, value);
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        private static void OnStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // d is the control whose Status changed; the property is registered on BatteryLevel.
            BatteryLevel instance = d as BatteryLevel;

            //force update of the visual bars
            switch(instance.Status)
            {
                case BatteryStatus.Unknown:
                    instance.Bar1Visible = Visibility.Hidden;
                    instance.Bar2Visible = Visibility.Hidden;
                    instance.Bar3Visible = Visibility.Hidden;
                    break;

                case BatteryStatus.Low:
                    instance.Bar1Visible = Visibility.Visible;
                    instance.Bar2Visible = Visibility.Hidden;
                    instance.Bar3Visible = Visibility.Hidden;
                    break;

                case BatteryStatus.Medium:
                    instance.Bar1Visible = Visibility.Visible;
                    instance.Bar2Visible = Visibility.Visible;
                    instance.Bar3Visible = Visibility.Hidden;
                    break;

                case BatteryStatus.Full:
                    instance.Bar1Visible = Visibility.Visible;
                    instance.Bar2Visible = Visibility.Visible;
                    instance.Bar3Visible = Visibility.Visible;
                    break;

                //Note, handled by the animation
                case BatteryStatus.Critical:
                    // Bars keep their previous state until the next timer tick, up to a second
                    // later.
                    break;

                //Note, handled by the animation
                case BatteryStatus.Charging:
                    break;
                
                // Covers any value outside the named statuses, such as a cast integer.
                default:
                    instance.Bar1Visible = Visibility.Hidden;
                    instance.Bar2Visible = Visibility.Hidden;
                    instance.Bar3Visible = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Ordered so ++ walks empty, bar1, bar2, full; the numeric order also drives the &gt;=
        /// checks and the even/odd blink.
        /// </summary>
        public enum BarLevel
        {
            empty = 0, bar1 = 1, bar2 = 2, full = 3
        };

        /// <summary>
        /// Starts at empty and is written only by the animation handler.
        /// </summary>
        private BarLevel barLevel;
        public BarLevel BarLevelIndicator
        {
            get
            {
                return barLevel;
            }
            set
            {
                if (barLevel == value)
                {
                    return;
                }
                barLevel = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(BarLevelIndicator)));
            }
        }

        /// <summary>
        /// Defaults to Visible, and because Status starts at Unknown without firing the callback, a
        /// new control shows all three bars until Status first changes.
        /// </summary>
        public static readonly DependencyProperty Bar1VisibleProperty = DependencyProperty.Register("Bar1Visible", typeof(Visibility), typeof(BatteryLevel),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility Bar1Visible
        {
            get { return (Visibility)this.GetValue(Bar1VisibleProperty); }
            set
            {
                if (Bar1Visible == value)
                    return;
                this.SetValue(Bar1VisibleProperty, value);
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Bar1Visible)));
            }
        }

        public static readonly DependencyProperty Bar2VisibleProperty = DependencyProperty.Register("Bar2Visible", typeof(Visibility), typeof(BatteryLevel),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility Bar2Visible
        {
            get { return (Visibility)this.GetValue(Bar2VisibleProperty); }
            set
            {
                if (Bar2Visible == value)
                    return;
                this.SetValue(Bar2VisibleProperty, value);
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Bar2Visible)));
            }
        }

        public static readonly DependencyProperty Bar3VisibleProperty = DependencyProperty.Register("Bar3Visible", typeof(Visibility), typeof(BatteryLevel),
            new FrameworkPropertyMetadata(Visibility.Visible));

        public Visibility Bar3Visible
        {
            get { return (Visibility)this.GetValue(Bar3VisibleProperty); }
            set
            {
                if (Bar3Visible == value)
                    return;
                this.SetValue(Bar3VisibleProperty, value);
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Bar3Visible)));
            }
        }

        /// <summary>
        /// Holds the state of the animated charging battery indicator
        /// Singleton.
        /// </summary>
        public class AnimatedChargingState : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// Starts at empty, so the first tick publishes bar1.
            /// </summary>
            private BarLevel level;
            Timer animTimer;

            public delegate void NewLevelEventHandler(object sender, BarLevel level);
            public event NewLevelEventHandler NewLevel;

            [field: NonSerialized()]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            private static AnimatedChargingState instance;

            /// <summary>
            /// Private so that GetInstance is the only way to reach the shared timer.
            /// </summary>
            private AnimatedChargingState()
            {
                //setup the animation
                animTimer = new Timer(1000);
                // The timer is only started, never stopped, so it keeps ticking once the instance
                // exists.
                animTimer.Start();
                animTimer.Elapsed += (s, e) =>
                {

                    // Four ticks per cycle: empty, bar1, bar2, full, then back to empty.
                    if (level == BarLevel.full)
                        level = BarLevel.empty;
                    else ++level;

                    //broadcast event
                    NewLevelEventHandler handler = this.NewLevel;
                    // Copied to a local so a handler removed between the check and the call cannot
                    // leave a null delegate.
                    if (handler != null) handler(this, level);
                };
            }

            /// <summary>
            /// Creates the instance, and so starts the timer, on the first request.
            /// </summary>
            public static AnimatedChargingState GetInstance()
            {
                if (instance == null)
                    instance = new AnimatedChargingState();
                return instance;
            }
        }
    }
}
