using UnityEngine;
using Windows.Kinect;

/// <summary>
/// Gives each object the default sensor and a multi-source reader for bodies.
/// </summary>
public class KinectObjects : MonoBehaviour
{
    protected KinectSensor _sensor;
    protected MultiSourceFrameReader _reader;

    public KinectSensor Sensor() { return _sensor; }

    protected void Awake()
    {
        _sensor = KinectSensor.GetDefault();
        if (_sensor != null)
        {
            _reader = _sensor.OpenMultiSourceFrameReader(FrameSourceTypes.Body);
            if (!_sensor.IsOpen) { _sensor.Open(); }
        }
    }
}
