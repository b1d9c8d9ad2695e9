/*
 * Checks the hand's arrows in scene 1 after a recorded moving hand has run for 40 frames. The
 * velocity and momentum arrows must sit at the hand's position projected onto the screen. Each
 * arrow must turn toward its motion, and its length must follow the displayed value. The
 * sensitivity slider must scale all three arrows. An arrow whose grandparent carries no joint must
 * throw when its Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Windows.Kinect;
using Xunit;

public class ArrowTests
{
    private const float FocalLength = CoordinateMapper.DepthFocalLength;

    [Fact]
    public void ArrowsFollowTheMovingHand()
    {
        Host.Load(1, Host.MovingHand(40));
        Host.Run(40);
        KinematicJoint joint = Program.Joints["HandRight"];
        CameraSpacePoint p = joint.CurrentPosition;
        Transform velocity = Program.Arrow(joint, "VelocityArrow");
        Transform momentum = Program.Arrow(joint, "MomentumArrow");
        Transform position = Program.Arrow(joint, "PositionArrow");

        foreach (Transform arrow in new[] { velocity, momentum })
        {
            // The screen offset is the pinhole projection of the hand, focal length times X over
            // depth Z, and it uses the joint's current position rather than a displayed mean.
            Assert.Equal(FocalLength * p.X / p.Z, arrow.localPosition.x, 0.01f);
            Assert.Equal(FocalLength * p.Y / p.Z, arrow.localPosition.y, 0.01f);
            // Both arrows are kept one unit in front on z, whatever the hand's depth.
            Assert.Equal(-1f, arrow.localPosition.z);
            // Moving along +x turns an arrow drawn along +y by -90 degrees.
            Assert.Equal(-90f, arrow.localEulerAngles.z, 1f);
        }
        Assert.Equal(15f, velocity.localScale.x);
        Assert.Equal(18f, momentum.localScale.x);
        // 180 arrow-space units a metre, halved
        Assert.Equal(90f * Host.Length(joint.DisplayedVelocity) - 20, velocity.localScale.y, 0.01f);
        Assert.Equal(90f * Host.Length(joint.DisplayedMomentum) - 20, momentum.localScale.y, 0.01f);

        // The position arrow runs from the screen origin to the projected hand, so its length is
        // the projected distance, less the same 20.
        float length = FocalLength / p.Z * (float)System.Math.Sqrt(p.X * p.X + p.Y * p.Y) - 20;
        Assert.Equal(length, position.Find("ArrowBaseHandle").localScale.y, 0.01f);
        // The head handle is placed at twice the base handle's scale, which needs a looser
        // tolerance than the base.
        Assert.Equal(2 * length, position.Find("ArrowHeadHandle").localPosition.y, 0.02f);
        // The arrow is drawn along +y, so pointing it at angle atan2(Y, X) takes a further −90°.
        Assert.Equal(-90f + Mathf.Atan2(p.Y, p.X) * Mathf.Rad2Deg, position.localEulerAngles.z, 0.01f);

        // With a threshold of 1000, neither displayed value reaches it, so on the next frame both
        // arrows drop to the 0.1 stub length.
        velocity.GetComponent<VelocityArrow>().MinimumMagnitude = 1000;
        momentum.GetComponent<MomentumArrow>().MinimumMagnitude = 1000;
        Host.Run(1);
        Assert.Equal(0.1f, velocity.localScale.y);
        Assert.Equal(0.1f, momentum.localScale.y);
        // The stub velocity arrow keeps the −90° heading the moving hand had given it.
        Assert.Equal(-90f, velocity.localEulerAngles.z, 1f);
    }

    [Fact]
    public void SensitivitySliderLengthensTheArrows()
    {
        Host.Load(1, Host.MovingHand(40));
        Host.Run(40);
        KinematicJoint joint = Program.Joints["HandRight"];
        Transform velocity = Program.Arrow(joint, "VelocityArrow");
        Transform momentum = Program.Arrow(joint, "MomentumArrow");
        Transform positionBase = Program.Arrow(joint, "PositionArrow").Find("ArrowBaseHandle");
        float velocityLength = velocity.localScale.y, momentumLength = momentum.localScale.y, positionLength = positionBase.localScale.y;

        // Setting the slider has no effect until each arrow's UpdateSensitivity is called, which
        // is why the three calls follow.
        GameObject.Find("Sensitivity Slider").GetComponent<Slider>().value = 2f;
        velocity.GetComponent<VelocityArrow>().UpdateSensitivity();
        momentum.GetComponent<MomentumArrow>().UpdateSensitivity();
        positionBase.parent.GetComponent<PositionArrow>().UpdateSensitivity();
        Host.Run(1);
        // Doubling scales the whole length, including the 20 that is subtracted afterward. For
        // example, a length of 10 becomes 2 × 30 − 20 = 40.
        Assert.Equal(2 * (velocityLength + 20) - 20, velocity.localScale.y, 1e-3f);
        Assert.Equal(2 * (momentumLength + 20) - 20, momentum.localScale.y, 1e-3f);
        Assert.Equal(2 * (positionLength + 20) - 20, positionBase.localScale.y, 1e-3f);
    }

    [Fact]
    public void ArrowWithoutJointTwoLevelsUpThrowsAtStart()
    {
        // Scene 0 with no recording gives a running engine with no joints, so the built objects
        // are the only arrows under test.
        Host.Load(0, null);
        Host.Run(1);
        foreach (System.Type arrowType in new[] { typeof(PositionArrow), typeof(VelocityArrow), typeof(MomentumArrow) })
        {
            // Each arrow sits two levels below a bare object, so the joint lookup at that level
            // finds nothing.
            GameObject top = new GameObject("Top");
            GameObject middle = new GameObject("Middle");
            middle.transform.parent = top.transform;
            GameObject arrow = new GameObject("Arrow");
            arrow.transform.parent = middle.transform;
            if (arrowType == typeof(PositionArrow)) { arrow.AddComponent<PositionArrow>(); }
            else if (arrowType == typeof(VelocityArrow)) { arrow.AddComponent<VelocityArrow>(); }
            else { arrow.AddComponent<MomentumArrow>(); }
            // The component's Start runs on the next frame, and that is where the exception must
            // surface.
            Assert.Throws<MissingComponentException>(() => Host.Run(1));
        }
    }
}
