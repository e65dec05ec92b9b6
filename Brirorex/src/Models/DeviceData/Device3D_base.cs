/*
 * Tracks one device shown as a 3D model: its latest rotation and translation, running statistics
 * over a sliding window of recent samples, battery and field status, and a timer that reports
 * silence. HandleMessage is the entry point. It counts the message and restarts the timer, then
 * filters by device Uid, and also by source id for quaternion messages. Accepted poses go to
 * UpdateModelTransform and status goes to UpdateModelStatus, and both queue their work on the WPF
 * dispatcher. Init must run first: it sets identity fields, starts the timer, seeds a zero pose
 * and loads the model from the theme file. The sample queues, running sums, deviation accumulators
 * and min/max heaps are shared state that must stay in step with one another.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Brirorex.Helpers;
using HelixToolkit.Wpf;
using static Brirorex.Models.Messages;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using Brirorex.DataStructures;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;
using Brirorex.Helpers.CustomCollections;
using Brirorex.Controls;
using Brirorex.ViewModels;

namespace  Brirorex.Models.DeviceData
{
    /// <summary>
    /// Base for device models. Subclasses can extend HandleMessage and Stop, and can call Init from
    /// their own constructors.
    /// </summary>
    public abstract class Device3D_base : INotifyPropertyChanged
    {
        public string USBCommSerialNumber { get; set; }
        /// <summary>
        /// Fires when no messages from the device were received for 5s.
        /// </summary>
        public event EventHandler OnTimeOut;

        public uint Uid { get; set; }
        public byte SourceID { get; set; }
        public string ModelTheme { get; set; }
        public ModelType ModelType { get; set; }
        public Quaternion Rotation { get; set; }
        /// <summary>
        /// Component-wise mean of the quaternions in the window. The mean is not normalized, so it
        /// is generally not a unit quaternion.
        /// </summary>
        public Quaternion RotationSlidingWindow { get; set; }
        public Quaternion RotationSlidingWindowSD { get; set; }
        public Quaternion RotationSlidingWindowMin { get; set; }
        public Quaternion RotationSlidingWindowMax { get; set; }
        /// <summary>
        /// Mean of the Euler angles that TransformConverters.ToEulerAngles(rotation, true) gives
        /// for each sample in the window, averaged per axis.
        /// </summary>
        public Vector3D RotationSlidingWindowEuler { get; set; }
        public Vector3D RotationSlidingWindowEulerSD { get; set; }
        public Vector3D RotationSlidingWindowEulerMin { get; set; }
        public Vector3D RotationSlidingWindowEulerMax { get; set; }
        /// <summary>
        /// Counts samples while the window is still filling and is reset to zero when the width
        /// changes. With a width of 3 it reads 1, 2, 3 and then stays at 3, because later samples
        /// take the dequeue branch instead.
        /// </summary>
        public int RotationSampleCount { get; set; }
        public Vector3D Translate { get; set; }
        public Vector3D TranslateSlidingWindow { get; set; }
        public Vector3D TranslateSlidingWindowSD { get; set; }
        public Vector3D TranslateSlidingWindowMin { get; set; }
        public Vector3D TranslateSlidingWindowMax { get; set; }
        public Model3D Model { get; set; }
        public string Icon { get; set; }
        public bool IncludeInLog { get; set; }
        public Controls.BatteryStatus BatteryLevel { get; set; }
        public string BFieldStatus { get; set; }
        /// <summary>
        /// Created in Init with a 5 s interval and restarted by every HandleMessage call. A
        /// DispatcherTimer keeps ticking, so OnTimeOut repeats every 5 s for as long as no message
        /// arrives.
        /// </summary>
        public DispatcherTimer TimeoutTimer { get; set; }
        /// <summary>
        /// Copied at the front of each new transform group, so these transforms are applied before
        /// the device rotation and translation.
        /// </summary>
        public Transform3DCollection InitialTransform { get; set; } = new Transform3DCollection();
        public bool View3DEnabled { get; set; } = true;
        /// <summary>
        /// Receives the MsgId of every message passed to HandleMessage, including messages that are
        /// then rejected.
        /// </summary>
        public MessageCounter MessageFrequency { get; } = new MessageCounter();

        /// <summary>
        /// The property setters here do not raise this event. RefreshProperties raises it with a
        /// null name, which tells bindings that every property may have changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private Stopwatch stopwatch;

        //sliding window vars
        private int prevSlidingWindowSampleWidth;
        /// <summary>
        /// Samples in arrival order, so the oldest one can be taken off once the count exceeds the
        /// configured width.
        /// </summary>
        private Queue<Quaternion> RotationSlidingWindowSamples = new Queue<Quaternion>();
        private Queue<Vector3D> TranslateSlidingWindowSamples = new Queue<Vector3D>();
        /// <summary>
        /// Running sums of the samples in the queues. They are updated by adding on arrival and
        /// subtracting on removal, so a mean never needs a pass over the queue.
        /// </summary>
        private Quaternion rotationSum = new Quaternion(0, 0, 0, 0);
        private Vector3D rotationSumEul = new Vector3D(0, 0, 0);
        private Vector3D translationSum = new Vector3D(0, 0, 0);

        /// <summary>
        /// Each accumulator gets AddMeasurement for every sample and RemoveMeasurement for every
        /// dequeued one, so it covers the same samples as the queues.
        /// </summary>
        private StandardDeviation sdRotX = new StandardDeviation();
        private StandardDeviation sdRotY = new StandardDeviation();
        private StandardDeviation sdRotZ = new StandardDeviation();
        private StandardDeviation sdRotW = new StandardDeviation();
        private StandardDeviation sdRotXEul = new StandardDeviation();
        private StandardDeviation sdRotYEul = new StandardDeviation();
        private StandardDeviation sdRotZEul = new StandardDeviation();
        private StandardDeviation sdTranslationX = new StandardDeviation();
        private StandardDeviation sdTranslationY = new StandardDeviation();
        private StandardDeviation sdTranslationZ = new StandardDeviation();

        /// <summary>
        /// Min heaps use the default constructor and max heaps pass MaxHeap. The root of each gives
        /// the smallest or largest value of one component across the current window.
        /// </summary>
        private Heap rotMinX = new Heap();
        private Heap rotMinY = new Heap();
        private Heap rotMinZ = new Heap();
        private Heap rotMinW = new Heap();
        private Heap rotMinXEul = new Heap();
        private Heap rotMinYEul = new Heap();
        private Heap rotMinZEul = new Heap();
        private Heap rotMaxX = new Heap(null, Heap.HeapProperty.MaxHeap);
        private Heap rotMaxY = new Heap(null, Heap.HeapProperty.MaxHeap);
        private Heap rotMaxZ = new Heap(null, Heap.HeapProperty.MaxHeap);
        private Heap rotMaxW = new Heap(null, Heap.HeapProperty.MaxHeap);
        private Heap rotMaxXEul = new Heap(null, Heap.HeapProperty.MaxHeap);
        private Heap rotMaxYEul = new Heap(null, Heap.HeapProperty.MaxHeap);
        private Heap rotMaxZEul = new Heap(null, Heap.HeapProperty.MaxHeap);

        private Heap translateMinX = new Heap();
        private Heap translateMinY = new Heap();
        private Heap translateMinZ = new Heap();
        private Heap translateMaxX = new Heap(null, Heap.HeapProperty.MaxHeap);
        private Heap translateMaxY = new Heap(null, Heap.HeapProperty.MaxHeap);
        private Heap translateMaxZ = new Heap(null, Heap.HeapProperty.MaxHeap);

        /// <summary>
        /// Stores the new pose, updates the sliding-window statistics and rebuilds the model
        /// transform. Everything runs inside one dispatcher callback, so the window state is only
        /// ever touched on the UI thread.
        /// </summary>
        private void UpdateModelTransform(Quaternion rotation, Vector3D translate) {
            // InvokeAsync queues the work instead of running it inline. When the caller is on the
            // UI thread, the update runs after the caller returns.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() => {
                #region Normal data update
                Rotation = rotation;
                Translate = translate;
                stopwatch = new Stopwatch();
                stopwatch.Start();
                #endregion
                #region SliderTools
                // A width change discards the whole window and starts over, and so does the first
                // call while the stored width is still 0. For example, moving from 10 to 5 clears
                // everything, and the next sample becomes the first of the new window.
                if (DevicesViewModel.Singleton.SlidingWindowSampleWidth != prevSlidingWindowSampleWidth) {
                    prevSlidingWindowSampleWidth = DevicesViewModel.Singleton.SlidingWindowSampleWidth;
                    this.RotationSampleCount = 0;
                    this.RotationSlidingWindowSamples.Clear();
                    this.TranslateSlidingWindowSamples.Clear();
                    this.RotationSlidingWindow = new Quaternion();
                    this.RotationSlidingWindowSD = new Quaternion();
                    this.TranslateSlidingWindow = new Vector3D();
                    this.TranslateSlidingWindowSD = new Vector3D();
                    this.RotationSlidingWindowEuler = new Vector3D();
                    this.RotationSlidingWindowEulerSD = new Vector3D();
                    this.RotationSlidingWindowMin = new Quaternion();
                    this.RotationSlidingWindowMax = new Quaternion();
                    this.RotationSlidingWindowEulerMin = new Vector3D();
                    this.RotationSlidingWindowEulerMax = new Vector3D();
                    this.TranslateSlidingWindowMin = new Vector3D();
                    this.TranslateSlidingWindowMax = new Vector3D();
                    rotationSum = new Quaternion(0, 0, 0, 0);
                    rotationSumEul = new Vector3D();
                    translationSum = new Vector3D(0, 0, 0);
                    sdRotX.Reset();
                    sdRotY.Reset();
                    sdRotZ.Reset();
                    sdRotW.Reset();
                    sdRotXEul.Reset();
                    sdRotYEul.Reset();
                    sdRotZEul.Reset();
                    sdTranslationX.Reset();
                    sdTranslationY.Reset();
                    sdTranslationZ.Reset();
                    // The heaps are replaced with new instances, unlike the accumulators, which
                    // have Reset called on them.
                    rotMinX = new Heap();
                    rotMinY = new Heap();
                    rotMinZ = new Heap();
                    rotMinW = new Heap();
                    rotMinXEul = new Heap();
                    rotMinYEul = new Heap();
                    rotMinZEul = new Heap();
                    rotMaxX = new Heap(null, Heap.HeapProperty.MaxHeap);
                    rotMaxY = new Heap(null, Heap.HeapProperty.MaxHeap);
                    rotMaxZ = new Heap(null, Heap.HeapProperty.MaxHeap);
                    rotMaxW = new Heap(null, Heap.HeapProperty.MaxHeap);
                    rotMaxXEul = new Heap(null, Heap.HeapProperty.MaxHeap);
                    rotMaxYEul = new Heap(null, Heap.HeapProperty.MaxHeap);
                    rotMaxZEul = new Heap(null, Heap.HeapProperty.MaxHeap);
                    translateMinX = new Heap();
                    translateMinY = new Heap();
                    translateMinZ = new Heap();
                    translateMaxX = new Heap(null, Heap.HeapProperty.MaxHeap);
                    translateMaxY = new Heap(null, Heap.HeapProperty.MaxHeap);
                    translateMaxZ = new Heap(null, Heap.HeapProperty.MaxHeap);
                }
                // The new sample is added to the sums, queues, accumulators and heaps before the
                // overflow check, so the window briefly holds one sample too many.
                rotationSum.X += rotation.X;
                rotationSum.Y += rotation.Y;
                rotationSum.Z += rotation.Z;
                rotationSum.W += rotation.W;
                // When the sample leaves, its Euler angles are computed again from the stored
                // quaternion. The same conversion is used on both sides, so the subtracted angles
                // match the ones added here.
                Vector3D euler = TransformConverters.ToEulerAngles(rotation, true);
                rotationSumEul.X += euler.X;
                rotationSumEul.Y += euler.Y;
                rotationSumEul.Z += euler.Z;
                translationSum.X += translate.X;
                translationSum.Y += translate.Y;
                translationSum.Z += translate.Z;
                RotationSlidingWindowSamples.Enqueue(rotation);
                TranslateSlidingWindowSamples.Enqueue(translate);

                sdRotX.AddMeasurement(rotation.X);
                sdRotY.AddMeasurement(rotation.Y);
                sdRotZ.AddMeasurement(rotation.Z);
                sdRotW.AddMeasurement(rotation.W);

                sdRotXEul.AddMeasurement(euler.X);
                sdRotYEul.AddMeasurement(euler.Y);
                sdRotZEul.AddMeasurement(euler.Z);
                sdTranslationX.AddMeasurement(translate.X);
                sdTranslationY.AddMeasurement(translate.Y);
                sdTranslationZ.AddMeasurement(translate.Z);


                // Read after the enqueue, so these counts include the new sample.
                var rotSlideWidth = RotationSlidingWindowSamples.Count;
                var transSlideWidth = TranslateSlidingWindowSamples.Count;
                //insert into heaps
                rotMinX.HeapInsert(new HeapData(rotation.X));
                rotMinY.HeapInsert(new HeapData(rotation.Y));
                rotMinZ.HeapInsert(new HeapData(rotation.Z));
                rotMinW.HeapInsert(new HeapData(rotation.W));
                rotMinXEul.HeapInsert(new HeapData(euler.X));
                rotMinYEul.HeapInsert(new HeapData(euler.Y));
                rotMinZEul.HeapInsert(new HeapData(euler.Z));
                rotMaxX.HeapInsert(new HeapData(rotation.X));
                rotMaxY.HeapInsert(new HeapData(rotation.Y));
                rotMaxZ.HeapInsert(new HeapData(rotation.Z));
                rotMaxW.HeapInsert(new HeapData(rotation.W));
                rotMaxXEul.HeapInsert(new HeapData(euler.X));
                rotMaxYEul.HeapInsert(new HeapData(euler.Y));
                rotMaxZEul.HeapInsert(new HeapData(euler.Z));
                translateMinX.HeapInsert(new HeapData(translate.X));
                translateMinY.HeapInsert(new HeapData(translate.Y));
                translateMinZ.HeapInsert(new HeapData(translate.Z));
                translateMaxX.HeapInsert(new HeapData(translate.X));
                translateMaxY.HeapInsert(new HeapData(translate.Y));
                translateMaxZ.HeapInsert(new HeapData(translate.Z));

                // Resets on width changes mean the queue can only exceed the width by one here,
                // and a single dequeue brings it back to exactly the width. The published mean,
                // SD, min and max change only in this branch, so while the window fills they keep
                // their reset values. With width 3 and X values 0.1, 0.2, 0.3, 0.4: the sum is
                // 1.0, minus 0.1 gives 0.9, divided by 3 gives 0.3, the min is 0.2 and the max is
                // 0.4.
                if (rotSlideWidth > DevicesViewModel.Singleton.SlidingWindowSampleWidth) {
                    var removedSampleQ = RotationSlidingWindowSamples.Dequeue();
                    // Lowered so the divisor for the means matches the number of samples left in
                    // the queue.
                    rotSlideWidth--;
                    rotationSum.X -= removedSampleQ.X;
                    rotationSum.Y -= removedSampleQ.Y;
                    rotationSum.Z -= removedSampleQ.Z;
                    rotationSum.W -= removedSampleQ.W;
                    sdRotX.RemoveMeasurement(removedSampleQ.X);
                    sdRotY.RemoveMeasurement(removedSampleQ.Y);
                    sdRotZ.RemoveMeasurement(removedSampleQ.Z);
                    sdRotW.RemoveMeasurement(removedSampleQ.W);
                    RotationSlidingWindowSD = new Quaternion(sdRotX.Get(), sdRotY.Get(), sdRotZ.Get(), sdRotW.Get());
                    Vector3D removedSampleEuler = TransformConverters.ToEulerAngles(removedSampleQ, true);
                    rotationSumEul.X -= removedSampleEuler.X;
                    rotationSumEul.Y -= removedSampleEuler.Y;
                    rotationSumEul.Z -= removedSampleEuler.Z;
                    sdRotXEul.RemoveMeasurement(removedSampleEuler.X);
                    sdRotYEul.RemoveMeasurement(removedSampleEuler.Y);
                    sdRotZEul.RemoveMeasurement(removedSampleEuler.Z);
                    RotationSlidingWindowEulerSD = new Vector3D(sdRotXEul.Get(), sdRotYEul.Get(), sdRotZEul.Get());
                    // Each heap gets a fresh HeapData built from the removed value, not the object
                    // that was inserted earlier.
                    rotMinX.HeapDelete(new HeapData(removedSampleQ.X));
                    rotMinY.HeapDelete(new HeapData(removedSampleQ.Y));
                    rotMinZ.HeapDelete(new HeapData(removedSampleQ.Z));
                    rotMinW.HeapDelete(new HeapData(removedSampleQ.W));
                    rotMinXEul.HeapDelete(new HeapData(removedSampleEuler.X));
                    rotMinYEul.HeapDelete(new HeapData(removedSampleEuler.Y));
                    rotMinZEul.HeapDelete(new HeapData(removedSampleEuler.Z));
                    rotMaxX.HeapDelete(new HeapData(removedSampleQ.X));
                    rotMaxY.HeapDelete(new HeapData(removedSampleQ.Y));
                    rotMaxZ.HeapDelete(new HeapData(removedSampleQ.Z));
                    rotMaxW.HeapDelete(new HeapData(removedSampleQ.W));
                    rotMaxXEul.HeapDelete(new HeapData(removedSampleEuler.X));
                    rotMaxYEul.HeapDelete(new HeapData(removedSampleEuler.Y));
                    rotMaxZEul.HeapDelete(new HeapData(removedSampleEuler.Z));
                    // Each component is taken from its own heap, so the min or max quaternion is
                    // usually not any single sample from the window.
                    RotationSlidingWindowMin = new Quaternion(rotMinX.HeapPeekRoot().Key, rotMinY.HeapPeekRoot().Key, rotMinZ.HeapPeekRoot().Key, rotMinW.HeapPeekRoot().Key);
                    RotationSlidingWindowMax = new Quaternion(rotMaxX.HeapPeekRoot().Key, rotMaxY.HeapPeekRoot().Key, rotMaxZ.HeapPeekRoot().Key, rotMaxW.HeapPeekRoot().Key);
                    RotationSlidingWindowEulerMin = new Vector3D(rotMinXEul.HeapPeekRoot().Key, rotMinYEul.HeapPeekRoot().Key, rotMinZEul.HeapPeekRoot().Key);
                    RotationSlidingWindowEulerMax = new Vector3D(rotMaxXEul.HeapPeekRoot().Key, rotMaxYEul.HeapPeekRoot().Key, rotMaxZEul.HeapPeekRoot().Key);
                    RotationSlidingWindow = new Quaternion(rotationSum.X / rotSlideWidth, rotationSum.Y / rotSlideWidth, rotationSum.Z / rotSlideWidth, rotationSum.W / rotSlideWidth);
                    this.RotationSlidingWindowEuler = new Vector3D(rotationSumEul.X / rotSlideWidth, rotationSumEul.Y / rotSlideWidth, rotationSumEul.Z / rotSlideWidth);
                }
                else {
                    // While the window is still filling, the only change is the sample count.
                    RotationSampleCount++;
                }

                // Both queues grow on every call and share one width, so this branch fires on the
                // same calls as the rotation branch.
                if (transSlideWidth > DevicesViewModel.Singleton.SlidingWindowSampleWidth) {
                    var removedSampleT = TranslateSlidingWindowSamples.Dequeue();
                    transSlideWidth--;
                    translationSum.X -= removedSampleT.X;
                    translationSum.Y -= removedSampleT.Y;
                    translationSum.Z -= removedSampleT.Z;
                    sdTranslationX.RemoveMeasurement(removedSampleT.X);
                    sdTranslationY.RemoveMeasurement(removedSampleT.Y);
                    sdTranslationZ.RemoveMeasurement(removedSampleT.Z);
                    TranslateSlidingWindowSD = new Vector3D(sdTranslationX.Get(), sdTranslationY.Get(), sdTranslationZ.Get());
                    translateMinX.HeapDelete(new HeapData(removedSampleT.X));
                    translateMinY.HeapDelete(new HeapData(removedSampleT.Y));
                    translateMinZ.HeapDelete(new HeapData(removedSampleT.Z));
                    translateMaxX.HeapDelete(new HeapData(removedSampleT.X));
                    translateMaxY.HeapDelete(new HeapData(removedSampleT.Y));
                    translateMaxZ.HeapDelete(new HeapData(removedSampleT.Z));
                    TranslateSlidingWindowMin = new Vector3D(translateMinX.HeapPeekRoot().Key, translateMinY.HeapPeekRoot().Key, translateMinZ.HeapPeekRoot().Key);
                    TranslateSlidingWindowMax = new Vector3D(translateMaxX.HeapPeekRoot().Key, translateMaxY.HeapPeekRoot().Key, translateMaxZ.HeapPeekRoot().Key);
                    TranslateSlidingWindow = new Vector3D(translationSum.X / transSlideWidth, translationSum.Y / transSlideWidth, translationSum.Z / transSlideWidth);
                }
                #endregion
                if (View3DEnabled) {
                    Transform3DGroup newTransform = new Transform3DGroup();
                    // The Transform3DCollection constructor copies the items into a new
                    // collection, so the Add calls below leave the shared InitialTransform
                    // unchanged. The resulting order is the initial transforms, then rotation,
                    // then translation.
                    newTransform.Children = new Transform3DCollection(InitialTransform);
                    newTransform.Children.Add(new RotateTransform3D(
                            new QuaternionRotation3D(Rotation)));
                    newTransform.Children.Add(new TranslateTransform3D(Translate));
                    // Model must already be assigned by the time this queued work runs.
                    Model.Transform = newTransform;
                }
                else {
                    // A null transform leaves the model untransformed while the 3D view is
                    // disabled.
                    Model.Transform = null;
                }

            });
        }

        /// <summary>
        /// Converts the message battery enum to the control enum and the field status to a display
        /// string. Charging takes priority over the reported level.
        /// </summary>
        private void UpdateModelStatus(Messages.BatteryStatus batteryStatus, bool isCharging, BFieldStatus bFieldStatus) {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() => {

                if (isCharging) {
                    this.BatteryLevel = Controls.BatteryStatus.Charging;
                }
                else {
                    // Ok maps to Medium. Any value not listed here, including one added later to
                    // the message enum, maps to Unknown.
                    switch (batteryStatus) {
                        case Messages.BatteryStatus.Full:
                            this.BatteryLevel = Controls.BatteryStatus.Full;
                            break;
                        case Messages.BatteryStatus.Ok:
                            this.BatteryLevel = Controls.BatteryStatus.Medium;
                            break;
                        case Messages.BatteryStatus.Low:
                            this.BatteryLevel = Controls.BatteryStatus.Low;
                            break;
                        case Messages.BatteryStatus.Critical:
                            this.BatteryLevel = Controls.BatteryStatus.Critical;
                            break;
                        default:
                            this.BatteryLevel = Controls.BatteryStatus.Unknown;
                            break;
                    }
                }
                this.BFieldStatus = Messages.BFieldStatusToString(bFieldStatus);
            });
        }

        /// <summary>
        /// Runs directly, not through the dispatcher. HandleMessage only calls it after checking
        /// that the source id matches, so the value stays the same.
        /// </summary>
        private void UpdateModelSource(byte src) {
            SourceID = src;
        }

        /// <summary>
        /// Uses source id 0 when none is given.
        /// </summary>
        public Device3D_base(uint Uid, string InitialTheme, ModelType Type) : this(Uid, 0, InitialTheme, Type) { }
        public Device3D_base(uint Uid, byte SourceId, string InitialTheme, ModelType Type) {
            Init(Uid, SourceId, InitialTheme, Type);
        }

        /// <summary>
        /// Builds a device from its first message. The Uid comes from the sender, and the source id
        /// is read only from a PositionQuaternion.
        /// </summary>
        public Device3D_base(IDeviceMessage message, string InitialTheme, ModelType Type) {

            byte sourceID = 0; //return default sourceID if undefined

            MessageType msgType;
            // The lookup uses the runtime type. Types missing from the dictionary, and every type
            // except PositionQuaternion, keep the source id at 0.
            if (Messages.DictTypeToEnumeration.TryGetValue(message.GetType(), out msgType)) {
                switch (msgType) {
                    case MessageType.PositionQuaternion:
                        sourceID = ((PositionQuaternion)message).SourceID;
                        break;
                }
            }

            Init(message.From.Uid, sourceID, InitialTheme, Type);
        }

        /// <summary>
        /// Shared by every constructor. The theme and type are set before LoadModel runs, because
        /// LoadModel reads both.
        /// </summary>
        protected void Init(uint Uid, byte SourceId, string InitialTheme, ModelType Type) {
            this.Uid = Uid;
            this.SourceID = SourceId;
            this.ModelType = Type;
            this.ModelTheme = InitialTheme;

            TimeoutTimer = new System.Windows.Threading.DispatcherTimer();
            TimeoutTimer.Interval = new TimeSpan(0, 0, 5);
            // The handler passes this device as the sender, so listeners can tell which device
            // went silent.
            TimeoutTimer.Tick += (s, e) => OnTimeOut?.Invoke(this, EventArgs.Empty);
            TimeoutTimer.Start();

            // Seeds the window with a default quaternion and a zero vector. This queues a
            // dispatcher update, and when the width is not 0 it also triggers the width-change
            // reset.
            UpdateModelTransform(new Quaternion(), new Vector3D());
            // Charging is shown until the first status message arrives.
            BatteryLevel = Controls.BatteryStatus.Charging;

            LoadModel();
        }


        /// <summary>
        /// Processes a device message
        /// </summary>
        /// <returns>false if the message belongs to another device or source;
        /// true otherwise</returns>
        public virtual bool HandleMessage(IDeviceMessage message) {
            // Count how many messages arrived per each message type
            MessageFrequency.Count(message.MsgId);

            //restart timeout timer
            TimeoutTimer.Stop();
            // Stopping and then starting restarts the 5 s countdown. This happens before the Uid
            // check, so messages that end up rejected still keep the timeout from firing.
            TimeoutTimer.Start();

            MessageType messageType;
            // Known types other than the two handled here, and unknown types, fall through and
            // return true without any update.
            if (Messages.DictTypeToEnumeration.TryGetValue(message.GetType(), out messageType)) {
                switch (messageType) {
                    case MessageType.PositionQuaternion:
                        PositionQuaternion msgPositionQuaternion = ((PositionQuaternion)message);
                        // A message is accepted only when both the device Uid and the source id
                        // match. A PositionXYZRPY, below, needs only the Uid to match. Messages of
                        // any other known or unknown type return true without being applied.
                        if (msgPositionQuaternion.From.Uid != Uid || msgPositionQuaternion.SourceID != this.SourceID)
                            return false;

                        // Pose, status and source are updated in that order. Pose and status are
                        // queued on the dispatcher, while the source is set at once.
                        UpdateModelTransform(msgPositionQuaternion.Rotation, msgPositionQuaternion.Translate);
                        UpdateModelStatus(msgPositionQuaternion.BatteryStatus, msgPositionQuaternion.BatteryIsCharging, msgPositionQuaternion.BFieldStatus);
                        UpdateModelSource(msgPositionQuaternion.SourceID);
                        break;
                    case MessageType.PositionXYZRPY:
                        PositionXYZRPY msgPositionXYZRPY = ((PositionXYZRPY)message);
                        // Only the Uid is checked here, and this message type carries no battery
                        // or field status to apply.
                        if (msgPositionXYZRPY.From.Uid != Uid)
                            return false;

                        UpdateModelTransform(msgPositionXYZRPY.Rotation, msgPositionXYZRPY.Translate);
                        break;
                }

            }
            // Reached by every message that was not rejected, whether or not it changed anything.
            return true;
        }

        /// <summary>
        /// Lets a view pick up the auto-property values, which change without raising any
        /// notification themselves.
        /// </summary>
        public void RefreshProperties() {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        /// <summary>
        /// Reads themes.json from a resources folder beside the executing assembly on every call.
        /// CodeBase is turned into a Uri so LocalPath gives a file path. The theme is picked by
        /// ModelTheme and the part by ModelType, and any other type loads nothing.
        /// </summary>
        public void LoadModel() {
            var jsonConfig = File.ReadAllText(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) + @"\resources\" + "themes.json");
            var themesList = JsonConvert.DeserializeObject<ThemesDescriptor>(jsonConfig);
            var theme = themesList.getThemeFromName(ModelTheme);
            switch (ModelType) {

                case ModelType.source:
                    Device3DModels.LoadModel(this, theme.Source);
                    break;
                case ModelType.sensor:
                    Device3DModels.LoadModel(this, theme.Sensor);
                    break;
                case ModelType.virtualSensor:
                    Device3DModels.LoadModel(this, theme.VirtualSensor);
                    break;
                case ModelType.animatedSensor:
                    Device3DModels.LoadModel(this, theme.AnimatedSensor);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing in the base class. The timeout timer keeps running unless a subclass stops
        /// it.
        /// </summary>
        public virtual void Stop() {

        }
    }
}
