/*
 * Checks the scene buttons. The start button must refuse to leave the menu when no sensor
 * recording is present, and must load the main scene at once when one is. The menu button must
 * return to scene 0 and destroy the joint objects, after which the kept joint no longer updates.
 */
using System;
using UnityEngine;
using Xunit;

public class SceneButtonTests
{
    [Fact]
    public void StartButtonLoadsTheMainSceneOnlyWithASensor()
    {
        Host.Load(0, null);
        Host.Run(1);
        // With no recording, the sensor is absent, so the load throws this exact message and the
        // menu stays loaded.
        Exception refused = Assert.Throws<Exception>(() => GameObject.Find("Start Button").GetComponent<LoadMainSceneOnClick>().LoadSceneByIndex(1));
        Assert.Equal("Unable to find Kinect Sensor.", refused.Message);
        Assert.NotNull(GameObject.Find("Start Button"));

        Host.Load(0, Host.MovingHand(10));
        Host.Run(1);
        GameObject.Find("Start Button").GetComponent<LoadMainSceneOnClick>().LoadSceneByIndex(1);
        // The load takes effect right away, before any further frame is run.
        Assert.Null(GameObject.Find("Start Button"));
        Assert.NotNull(GameObject.Find("Menu Button"));
        Assert.NotNull(GameObject.Find("HandRight"));
    }

    [Fact]
    public void MenuButtonReturnsToTheMenuAndTheJointsStop()
    {
        Host.Load(1, Host.MovingHand(40));
        Host.Run(10);
        KinematicJoint joint = Program.Joints["HandRight"];
        Windows.Kinect.CameraSpacePoint last = joint.CurrentPosition;
        Assert.NotEqual(0f, last.X);

        GameObject.Find("Menu Button").GetComponent<LoadSceneOnClick>().LoadByIndex(0);
        Assert.NotNull(GameObject.Find("Start Button"));
        Assert.Null(GameObject.Find("HandRight"));
        Host.Run(10);
        // After ten more frames the detached joint still reports its last position.
        Assert.Equal(last, joint.CurrentPosition);
    }
}
