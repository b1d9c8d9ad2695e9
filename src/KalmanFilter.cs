using Windows.Kinect;

/// <summary>
/// Filters a 3D point, each axis a one-dimensional Kalman filter with process noise Q and
/// measurement noise R. A new filter's state is 0, 0, 0.
/// </summary>
public class KalmanFilter
{
    private double X;
    private double Y;
    private double Z;
    // Error covariance of each axis
    private double PX;
    private double PY;
    private double PZ;
    private double Q;
    private double R;

    public void setQ(double q) { Q = q; }
    public void setR(double r) { R = r; }
    public double getZ() { return Z; }
    public void setZ(double z) { Z = z; }

    // Seeds the state from a point, trusted as much as one measurement.
    public void setWithCameraSpacePoint(CameraSpacePoint point)
    {
        X = point.X;
        Y = point.Y;
        Z = point.Z;
        PX = PY = PZ = R;
    }

    public CameraSpacePoint FilterAndUpdate(CameraSpacePoint measurement)
    {
        X = filterAxis(X, ref PX, measurement.X);
        Y = filterAxis(Y, ref PY, measurement.Y);
        Z = filterAxis(Z, ref PZ, measurement.Z);
        return CSPMethods.create(X, Y, Z);
    }

    private double filterAxis(double estimate, ref double p, double measurement)
    {
        // Predict: the value is expected to stay, its uncertainty grows by Q.
        p += Q;
        // Correct: move toward the measurement by the gain.
        double gain = p / (p + R);
        p = (1 - gain) * p;
        return estimate + gain * (measurement - estimate);
    }
}
