/*
 * Builds camera-space points and adds, subtracts, scales and divides them axis by axis; every
 * result goes through create, which narrows the double inputs back to float. For example,
 * divide((1, 2, 3), 2) gives (0.5, 1, 1.5).
 */
using Windows.Kinect;

/// <summary>
/// Component-by-component arithmetic on camera-space points.
/// </summary>
public static class CSPMethods
{
    public static CameraSpacePoint create(double x, double y, double z)
    {
        CameraSpacePoint point = new CameraSpacePoint();
        point.X = (float)x;
        point.Y = (float)y;
        point.Z = (float)z;
        return point;
    }

    public static CameraSpacePoint add(CameraSpacePoint a, CameraSpacePoint b)
    {
        return create(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }

    public static CameraSpacePoint subtract(CameraSpacePoint a, CameraSpacePoint b)
    {
        return create(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    /// <summary>
    /// The product is formed in double and rounded to float once, in create.
    /// </summary>
    public static CameraSpacePoint multiply(CameraSpacePoint point, double scalar)
    {
        return create(point.X * scalar, point.Y * scalar, point.Z * scalar);
    }

    public static CameraSpacePoint divide(CameraSpacePoint point, double scalar)
    {
        // Dividing by zero gives infinity or NaN per axis, not an exception.
        return create(point.X / scalar, point.Y / scalar, point.Z / scalar);
    }
}
