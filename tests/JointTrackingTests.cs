/*
 * Runs 60 frames of an 80-frame recorded hand in scene 1 and samples the right-hand joint only on
 * frames where it updated. It checks that the velocity matches the recorded motion. It checks that
 * each displayed value is the mean of a full block of samples and that momentum is mass times
 * velocity. It checks that disabling the joint freezes it and enabling it resumes tracking. A
 * second test appends Lean=NotTracked to every recorded line and expects the player to stay
 * picked. A third test drives the Kalman filter directly.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Kinect;
using Xunit;

public class JointTrackingTests
{
    [Fact]
    public void TracksTheMovingHandAndStopsWhileDisabled()
    {
        Host.Load(1, Host.MovingHand(80));
        KinematicJoint joint = Program.Joints["HandRight"];
        List<CameraSpacePoint> positions = new List<CameraSpacePoint>();
        List<CameraSpacePoint> velocities = new List<CameraSpacePoint>();
        for (int i = 0; i < 60; i++)
        {
            Host.Run(1);
            // Each update moves the hand, so a changed position marks one.
            if (!joint.CurrentPosition.Equals(positions.Count == 0 ? new CameraSpacePoint() : positions[positions.Count - 1]))
            {
                positions.Add(joint.CurrentPosition);
                velocities.Add(joint.CurrentVelocity);
            }
        }

        // Between 50 and 60 updates are accepted, so a few frames may pass without one.
        Assert.InRange(positions.Count, 50, 60);
        Assert.Equal(0.3f, joint.CurrentVelocity.X, 0.02f);
        Assert.Equal(0f, joint.CurrentVelocity.Y, 0.02f);
        Assert.Equal(-0.15f, joint.CurrentVelocity.Z, 0.02f);
        // Each displayed value is the mean of the last full block of its update rate.
        AssertMeanOfLastBlock(positions, joint.PositionUpdateRate, joint.DisplayedPosition);
        AssertMeanOfLastBlock(velocities, joint.VelocityUpdateRate, joint.DisplayedVelocity);
        // Only X and Z are compared, because the hand's Y velocity is zero.
        Assert.Equal(joint.Mass * joint.DisplayedVelocity.X, joint.DisplayedMomentum.X, 1e-5f);
        Assert.Equal(joint.Mass * joint.DisplayedVelocity.Z, joint.DisplayedMomentum.Z, 1e-5f);

        joint.DisableJoint();
        CameraSpacePoint frozen = joint.CurrentPosition;
        // Five frames with the joint disabled must leave its position unchanged.
        Host.Run(5);
        Assert.Equal(frozen, joint.CurrentPosition);
        joint.EnableJoint();
        // Two frames after enabling, the hand must have moved further along +x.
        Host.Run(2);
        Assert.True(joint.CurrentPosition.X > frozen.X);
    }

    [Fact]
    public void KeepsTrackingAPlayerWhoseLeanIsNotTracked()
    {
        // AppendLine ends every recorded line with NewLine, so this adds the lean field to every
        // frame.
        Host.Load(1, Host.MovingHand(10).Replace(System.Environment.NewLine, " Lean=NotTracked" + System.Environment.NewLine));
        KinematicJoint joint = Program.Joints["HandRight"];
        Host.Run(2);
        for (int i = 0; i < 5; i++)
        {
            CameraSpacePoint last = joint.CurrentPosition;
            Host.Run(1);
            Assert.Equal(0, PlayerRecognizer.playerIndex);
            Assert.True(joint.CurrentPosition.X > last.X);
        }
    }

    private static void AssertMeanOfLastBlock(List<CameraSpacePoint> samples, int rate, CameraSpacePoint displayed)
    {
        // This rounds the count down to a whole number of blocks. For example, 57 samples at rate
        // 5 give end 55, so the block is samples 50 to 54. The count must be at least the rate.
        int end = samples.Count - samples.Count % rate;
        List<CameraSpacePoint> block = samples.GetRange(end - rate, rate);
        Assert.Equal(block.Average(p => p.X), displayed.X, 1e-4f);
        Assert.Equal(block.Average(p => p.Z), displayed.Z, 1e-4f);
    }

    [Fact]
    public void KalmanFilterFollowsASteadyMeasurementAndSmoothsANoisyOne()
    {
        KalmanFilter filter = new KalmanFilter();
        filter.setQ(0.01);
        filter.setR(0.1);
        CameraSpacePoint estimate = new CameraSpacePoint();
        // Fifty identical measurements must bring every component of the estimate to the
        // measurement; getZ reports the Z one.
        for (int i = 0; i < 50; i++) { estimate = filter.FilterAndUpdate(CSPMethods.create(1, 2, 3)); }
        Assert.Equal(2f, estimate.Y, 1e-3f);
        Assert.Equal(3.0, filter.getZ(), 1e-3);

        for (int i = 0; i < 50; i++)
        {
            // The ±0.1 alternating noise must be damped to within ±0.05 of 1 once the first 31
            // steps have passed.
            double noise = i % 2 == 0 ? 0.1 : -0.1;
            estimate = filter.FilterAndUpdate(CSPMethods.create(1 + noise, 2, 3));
            if (i > 30) { Assert.InRange(estimate.X, 0.95f, 1.05f); }
        }
    }
}
