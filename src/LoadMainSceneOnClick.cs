/*
 * Opens the default Kinect sensor at Start, and refuses to load a scene by build index, throwing
 * instead, unless the sensor is open and available.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Windows.Kinect;


public class LoadMainSceneOnClick : MonoBehaviour {

    private KinectSensor _sensor;

    void Start()
    {
        _sensor = KinectSensor.GetDefault();
        _sensor.Open();
    }

    public void LoadSceneByIndex(int sceneIndex)
    {
        if (_sensor.IsOpen == false || _sensor.IsAvailable == false)
        {
            throw new System.Exception("Unable to find Kinect Sensor.");
        }
        SceneManager.LoadScene(sceneIndex);
    }
}
