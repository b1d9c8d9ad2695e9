using UnityEngine;
using Windows.Kinect;

/// <summary>
/// Base of the arrows: places joints on the display and turns and sizes arrows from the joint's
/// values. Arrow space is the depth image in pixels, centred, with y up.
/// </summary>
public class KinematicArrow : MonoBehaviour
{
    private const float DepthImageWidth = 512f;
    private const float DepthImageHeight = 424f;
    // A metre spans about 180 depth-image pixels at a player's usual 2 m from the sensor, so
    // vectors are drawn at that scale.
    private const float ArrowSpaceUnitsPerMetre = 180f;

    public static Vector3 convertToArrowSpace(KinectSensor sensor, CameraSpacePoint point)
    {
        DepthSpacePoint depthPoint = sensor.CoordinateMapper.MapCameraPointToDepthSpace(point);
        return new Vector3(depthPoint.X - DepthImageWidth / 2, DepthImageHeight / 2 - depthPoint.Y, 0f);
    }

    public static float find2DArrowSpaceMagnitude(KinectSensor sensor, CameraSpacePoint point)
    {
        Vector3 arrowPoint = convertToArrowSpace(sensor, point);
        return Mathf.Sqrt(arrowPoint.x * arrowPoint.x + arrowPoint.y * arrowPoint.y);
    }

    public static float find3DArrowSpaceMagnitude(CameraSpacePoint vector)
    {
        return ArrowSpaceUnitsPerMetre * Mathf.Sqrt(vector.X * vector.X + vector.Y * vector.Y + vector.Z * vector.Z);
    }

    /// <summary>
    /// z is the angle about z that turns an arrow drawn along +y toward the vector's x and y, so
    /// (1,0,0) gives -90. x turns one along +z toward its y and z, y one along +x toward its z
    /// and x. All in degrees.
    /// </summary>
    public static Vector3 find3DAngles(CameraSpacePoint vector)
    {
        return new Vector3(Mathf.Atan2(-vector.Y, vector.Z) * Mathf.Rad2Deg,
                           Mathf.Atan2(-vector.Z, vector.X) * Mathf.Rad2Deg,
                           Mathf.Atan2(-vector.X, vector.Y) * Mathf.Rad2Deg);
    }
}
