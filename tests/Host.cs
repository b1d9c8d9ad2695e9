using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Windows.Kinect;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does the host's part for the tests: a recording for the sensor, then a scene as the example
/// builds it.
/// </summary>
public static class Host
{
    public static void Load(int scene, string recording)
    {
        KinectSensor.GetDefault().Close();
        string path = null;
        if (recording != null)
        {
            path = Path.GetTempFileName();
            File.WriteAllText(path, recording);
        }
        Environment.SetEnvironmentVariable("KINECT_RECORDING", path);
        Program.RegisterScenes();
        SceneManager.LoadScene(scene);
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) { Engine.Frame(); }
    }

    /// <summary>
    /// A player in slot 0 with the left hand raised, the right hand moving at (0.3, 0, -0.15) m/s.
    /// </summary>
    public static string MovingHand(int frames)
    {
        StringBuilder text = new StringBuilder();
        for (int k = 0; k < frames; k++)
        {
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "0 Head=0,0.5,2 HandLeft=-0.3,0.8,2 HandRight={0},0.2,{1}", 0.1 + 0.01 * k, 2 - 0.005 * k));
        }
        return text.ToString();
    }

    public static float Length(CameraSpacePoint p)
    {
        return (float)Math.Sqrt(p.X * p.X + p.Y * p.Y + p.Z * p.Z);
    }
}
