// Stand-in for the Kinect v2 plugin (Windows.Kinect): no sensor can be had here, so the default
// sensor plays a recording instead, named by the environment variable KINECT_RECORDING, one recorded
// frame per engine frame. Without one it opens but is never available. The coordinate mapper is a
// plain pinhole projection for the depth camera: an image of 512 x 424 pixels, focal length 365.5.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Windows.Kinect
{
    // Each listed body's joints and lean state by slot.
    internal class RecordedFrame : Dictionary<int, Dictionary<JointType, CameraSpacePoint>>
    {
        public Dictionary<int, TrackingState> Lean = new Dictionary<int, TrackingState>();
    }

    public struct CameraSpacePoint
    {
        public float X;
        public float Y;
        public float Z;
    }

    public struct DepthSpacePoint
    {
        public float X;
        public float Y;
    }

    public enum TrackingState
    {
        NotTracked = 0,
        Inferred = 1,
        Tracked = 2,
    }

    public enum JointType
    {
        SpineBase, SpineMid, Neck, Head,
        ShoulderLeft, ElbowLeft, WristLeft, HandLeft,
        ShoulderRight, ElbowRight, WristRight, HandRight,
        HipLeft, KneeLeft, AnkleLeft, FootLeft,
        HipRight, KneeRight, AnkleRight, FootRight,
        SpineShoulder, HandTipLeft, ThumbLeft, HandTipRight, ThumbRight,
    }

    public struct Joint
    {
        public JointType JointType;
        public CameraSpacePoint Position;
        public TrackingState TrackingState;
    }

    [Flags]
    public enum FrameSourceTypes
    {
        Body = 32,
    }

    public class Body
    {
        public bool IsTracked { get; internal set; }
        public TrackingState LeanTrackingState { get; internal set; }
        public Dictionary<JointType, Joint> Joints { get; } = new Dictionary<JointType, Joint>();
    }

    public class MultiSourceFrameArrivedEventArgs : EventArgs { }

    public class MultiSourceFrameReader
    {
        public event EventHandler<MultiSourceFrameArrivedEventArgs> MultiSourceFrameArrived;

        internal void Raise() { MultiSourceFrameArrived?.Invoke(this, new MultiSourceFrameArrivedEventArgs()); }
    }

    public class BodyFrame : IDisposable
    {
        private RecordedFrame recorded;

        internal BodyFrame(RecordedFrame recorded) { this.recorded = recorded; }

        // Refreshes the given bodies in place, making those that are still null. A listed body is
        // tracked with its listed joints and its lean, Tracked unless listed; every other body and
        // joint is not.
        public void GetAndRefreshBodyData(IList<Body> bodies)
        {
            for (int slot = 0; slot < bodies.Count; slot++)
            {
                if (bodies[slot] == null) { bodies[slot] = new Body(); }
                Body body = bodies[slot];
                Dictionary<JointType, CameraSpacePoint> joints;
                body.IsTracked = recorded.TryGetValue(slot, out joints);
                body.LeanTrackingState = body.IsTracked ? recorded.Lean[slot] : TrackingState.NotTracked;
                foreach (JointType type in Enum.GetValues<JointType>())
                {
                    Joint joint = new Joint();
                    joint.JointType = type;
                    if (joints != null && joints.TryGetValue(type, out joint.Position)) { joint.TrackingState = TrackingState.Tracked; }
                    body.Joints[type] = joint;
                }
            }
        }

        /// <summary>
        /// In the SDK, Dispose frees the frame's resources; here it does nothing.
        /// </summary>
        public void Dispose() { }
    }

    public class BodyFrameReader
    {
        private KinectSensor sensor;
        private int acquired;

        internal BodyFrameReader(KinectSensor sensor) { this.sensor = sensor; acquired = sensor.delivered; }

        // Null until the sensor delivers a frame that this reader has not acquired yet.
        public BodyFrame AcquireLatestFrame()
        {
            if (acquired == sensor.delivered || sensor.current == null) { return null; }
            acquired = sensor.delivered;
            return new BodyFrame(sensor.current);
        }
    }

    public class BodyFrameSource
    {
        private KinectSensor sensor;

        internal BodyFrameSource(KinectSensor sensor) { this.sensor = sensor; }

        public int BodyCount { get { return 6; } }

        public BodyFrameReader OpenReader() { return new BodyFrameReader(sensor); }
    }

    public class CoordinateMapper
    {
        public const float DepthFocalLength = 365.5f;
        public const int DepthWidth = 512;
        public const int DepthHeight = 424;

        public DepthSpacePoint MapCameraPointToDepthSpace(CameraSpacePoint point)
        {
            DepthSpacePoint depthPoint = new DepthSpacePoint();
            depthPoint.X = DepthWidth / 2f + DepthFocalLength * point.X / point.Z;
            depthPoint.Y = DepthHeight / 2f - DepthFocalLength * point.Y / point.Z;
            return depthPoint;
        }
    }

    public class KinectSensor
    {
        private static KinectSensor _default;
        private List<RecordedFrame> recording;
        private int played;
        private List<MultiSourceFrameReader> readers = new List<MultiSourceFrameReader>();
        internal RecordedFrame current;
        internal int delivered;

        public BodyFrameSource BodyFrameSource { get; private set; }
        public CoordinateMapper CoordinateMapper { get; private set; }
        public bool IsOpen { get; private set; }
        /// <summary>
        /// In this stub it is true only while a recording is still being played; in the SDK it
        /// reports whether a sensor device is connected.
        /// </summary>
        public bool IsAvailable { get { return IsOpen && recording != null && played < recording.Count; } }

        private KinectSensor()
        {
            BodyFrameSource = new BodyFrameSource(this);
            CoordinateMapper = new CoordinateMapper();
        }

        // The sensor outlives scene loads, as the plugin's does: it plays on every engine frame.
        public static KinectSensor GetDefault()
        {
            if (_default == null)
            {
                _default = new KinectSensor();
                Engine.FrameStarted += _default.PlayFrame;
            }
            return _default;
        }

        public void Open()
        {
            if (IsOpen) { return; }
            IsOpen = true;
            played = 0;
            current = null;
            string path = Environment.GetEnvironmentVariable("KINECT_RECORDING");
            recording = string.IsNullOrEmpty(path) ? null : Load(path);
        }

        public void Close()
        {
            IsOpen = false;
            recording = null;
            current = null;
        }

        public MultiSourceFrameReader OpenMultiSourceFrameReader(FrameSourceTypes frameSourceTypes)
        {
            // The requested source types are ignored, and the reader only raises its arrival event
            // once per played frame; the SDK's reader delivers frames of the requested types and
            // also has AcquireLatestFrame.
            MultiSourceFrameReader reader = new MultiSourceFrameReader();
            readers.Add(reader);
            return reader;
        }

        private void PlayFrame()
        {
            if (!IsAvailable) { return; }
            current = recording[played];
            played++;
            delivered++;
            foreach (MultiSourceFrameReader reader in readers.ToArray()) { reader.Raise(); }
        }

        // One line a frame, bodies separated by '|', each "slot Joint=x,y,z ..." with an optional
        // "Lean=State"; '-' is a frame with no body, and lines starting with '#' are skipped.
        private static List<RecordedFrame> Load(string path)
        {
            List<RecordedFrame> frames = new List<RecordedFrame>();
            foreach (string text in File.ReadAllLines(path))
            {
                string line = text.Trim();
                if (line.Length == 0 || line.StartsWith("#")) { continue; }
                RecordedFrame frame = new RecordedFrame();
                if (line != "-")
                {
                    foreach (string bodyText in line.Split('|'))
                    {
                        string[] parts = bodyText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Dictionary<JointType, CameraSpacePoint> joints = new Dictionary<JointType, CameraSpacePoint>();
                        int slot = int.Parse(parts[0]);
                        frame.Lean[slot] = TrackingState.Tracked;
                        for (int i = 1; i < parts.Length; i++)
                        {
                            string[] pair = parts[i].Split('=');
                            if (pair[0] == "Lean") { frame.Lean[slot] = Enum.Parse<TrackingState>(pair[1]); continue; }
                            string[] xyz = pair[1].Split(',');
                            CameraSpacePoint point = new CameraSpacePoint();
                            point.X = float.Parse(xyz[0], CultureInfo.InvariantCulture);
                            point.Y = float.Parse(xyz[1], CultureInfo.InvariantCulture);
                            point.Z = float.Parse(xyz[2], CultureInfo.InvariantCulture);
                            joints[Enum.Parse<JointType>(pair[0])] = point;
                        }
                        frame[slot] = joints;
                    }
                }
                frames.Add(frame);
            }
            return frames;
        }
    }
}
