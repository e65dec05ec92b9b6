/*
 * Provides binding helpers and rotation conversions. ObservableObject gives derived classes a
 * one-line setter that stores and announces a value. TrulyObservableCollection subscribes to each
 * item it holds and turns any item property change into a Reset notification posted to the
 * application dispatcher. TransformConverters turn a 3×3 rotation matrix or Euler angles into a
 * Quaternion, and a Quaternion back into angles.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;
using PropertyChanged;
using System.ComponentModel;
using System;

namespace Brirorex.Helpers
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Always assigns and raises the event, even when the value is unchanged. When called from
        /// a setter, the attribute fills in that property's name.
        /// </summary>
        public void OnPropertyChanged<T>(ref T property, T value, [CallerMemberName]string propertyName = "")
        {
            property = value;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class TrulyObservableCollection<T> : ObservableCollection<T>
    where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection() :
            base()
        {
            // Subscribing to its own CollectionChanged lets it hook items as they are added and
            // unhook them as they are removed or replaced.
            CollectionChanged += new NotifyCollectionChangedEventHandler(TrulyObservableCollection_CollectionChanged);
        }

        void TrulyObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Object item in e.NewItems)
                {
                    (item as INotifyPropertyChanged).PropertyChanged += item_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {
                    (item as INotifyPropertyChanged).PropertyChanged -= item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Clear raises a Reset that names no old items, so they are unhooked here first.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (T item in this)
                item.PropertyChanged -= item_PropertyChanged;
            base.ClearItems();
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reset tells listeners to re-read the whole collection, because the standard
            // notifications have no action for an item's property changing.
            NotifyCollectionChangedEventArgs a = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            // Posted to the dispatcher so a change raised on another thread reaches bound views on
            // the UI thread. This requires Application.Current to exist.
            Application.Current.Dispatcher.InvokeAsync(() => OnCollectionChanged(a));
        }
    }

    public static class TransformConverters
    {
        /// <summary>
        /// Entries are named by row and column. A positive trace uses the direct formula; for
        /// example, the identity gives trace 3, s = 0.5 / 2 = 0.25, W = 1 and X = Y = Z = 0.
        /// </summary>
        public static Quaternion ToQuaternion(double M11, double M12, double M13,
                                              double M21, double M22, double M23,
                                              double M31, double M32, double M33)
        {
            Quaternion q = new Quaternion();
            double trace = M11 + M22 + M33;
            if (trace > 0)
            {
                double s = 0.5 / Math.Sqrt(trace + 1.0);
                q.W = 0.25 / s;
                q.X = (M32 - M23) * s;
                q.Y = (M13 - M31) * s;
                q.Z = (M21 - M12) * s;
            }
            else
            {
                // Otherwise the largest diagonal entry picks the component to compute first, which
                // keeps s away from zero. For example, a diagonal of 1, −1, −1 gives s = 4, X = 1
                // and W = 0.
                if (M11 > M22 && M11 > M33)
                {
                    double s = 2.0 * Math.Sqrt(1.0 + M11 - M22 - M33);
                    q.W = (M32 - M23) / s;
                    q.X = 0.25 * s;
                    q.Y = (M12 + M21) / s;
                    q.Z = (M13 + M31) / s;
                }
                else if (M22 > M33)
                {
                    double s = 2.0 * Math.Sqrt(1.0 + M22 - M11 - M33);
                    q.W = (M13 - M31) / s;
                    q.X = (M12 + M21) / s;
                    q.Y = 0.25 * s;
                    q.Z = (M23 + M32) / s;
                }
                else
                {
                    double s = 2.0 * Math.Sqrt(1.0 + M33 - M11 - M22);
                    q.W = (M21 - M12) / s;
                    q.X = (M13 + M31) / s;
                    q.Y = (M23 + M32) / s;
                    q.Z = 0.25 * s;
                }
            }

            return q;
        }

        public static Quaternion ToQuaternion(Vector3D v)
        {
            return EulerToQuaternion(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Degree entry point; for example, 90 becomes π/2 before conversion.
        /// </summary>
        public static Quaternion AnglesToQuaternion(double x, double y, double z)
        {
            return EulerToQuaternion(x*Math.PI/180.0, y * Math.PI / 180.0, z * Math.PI / 180.0);
        }

        /// <summary>
        /// x, y and z are roll, pitch and yaw in radians, and each is halved. For example, x = π
        /// and y = z = 0 gives W = 0, X = 1 and Y = Z = 0.
        /// </summary>
        public static Quaternion EulerToQuaternion(double x, double y, double z)
        {
            Quaternion q = new Quaternion();

            double yaw = z * 0.5;
            double yawSin = Math.Sin(yaw);
            double yawCos = Math.Cos(yaw);
            double roll = x * 0.5;
            double rollSin = Math.Sin(roll);
            double rollCos = Math.Cos(roll);
            double pitch = y * 0.5;
            double pitchSin = Math.Sin(pitch);
            double pitchCos = Math.Cos(pitch);

            q.W = pitchCos * rollCos * yawCos + pitchSin * rollSin * yawSin;
            q.X = pitchCos * rollSin * yawCos - pitchSin * rollCos * yawSin;
            q.Y = pitchSin * rollCos * yawCos + pitchCos * rollSin * yawSin;
            q.Z = pitchCos * rollCos * yawSin - pitchSin * rollSin * yawCos;
            return q;
        }

        /// <summary>
        /// Maps a unit quaternion to roll, pitch and yaw in X, Y and Z, in radians unless inDegrees
        /// is set. For example, W = 0 and X = 1 gives roll = atan2(0, −1) = π, which becomes 180 in
        /// degrees.
        /// </summary>
        public static Vector3D ToEulerAngles(this Quaternion q, bool inDegrees=false)
        {
            Vector3D v = new Vector3D();

            // roll (x-axis rotation)
            double sinr_cosp = 2 * (q.W * q.X + q.Y * q.Z);
            double cosr_cosp = 1 - 2 * (q.X * q.X + q.Y * q.Y);
            v.X = Math.Atan2(sinr_cosp, cosr_cosp);

            // pitch (y-axis rotation)
            double sinp = 2 * (q.W * q.Y - q.Z * q.X);
            // Rounding can push sinp just past ±1, where Asin would return NaN, so pitch is
            // clamped to ±90°.
            if (Math.Abs(sinp) >= 1)
            {
                v.Y = Math.PI / 2; // use 90 degrees if out of range
                if (sinp < 0)
                    v.Y *= -1;
            }   
            else
                v.Y = Math.Asin(sinp);

            // yaw (z-axis rotation)
            double siny_cosp = 2 * (q.W * q.Z + q.X * q.Y);
            double cosy_cosp = 1 - 2 * (q.Y * q.Y + q.Z * q.Z);
            v.Z = Math.Atan2(siny_cosp, cosy_cosp);
            if (inDegrees)
                v *= 180 / Math.PI;
            return v;
        }
    }
}
