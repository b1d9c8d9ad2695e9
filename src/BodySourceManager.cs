using UnityEngine;
using Windows.Kinect;

/// <summary>
/// Keeps BodyList filled with the latest bodies the sensor has seen.
/// </summary>
public class BodySourceManager : MonoBehaviour
{
    private KinectSensor _sensor;
    private BodyFrameReader _reader;

    public Body[] BodyList { get; private set; }

    void Start()
    {
        _sensor = KinectSensor.GetDefault();
        if (_sensor != null)
        {
            _reader = _sensor.BodyFrameSource.OpenReader();
            if (!_sensor.IsOpen) { _sensor.Open(); }
        }
    }

    void Update()
    {
        if (_reader == null) { return; }
        BodyFrame frame = _reader.AcquireLatestFrame();
        if (frame == null) { return; }
        if (BodyList == null) { BodyList = new Body[_sensor.BodyFrameSource.BodyCount]; }
        // Refreshes the bodies in place, so each keeps its slot from frame to frame.
        frame.GetAndRefreshBodyData(BodyList);
        frame.Dispose();
    }
}
