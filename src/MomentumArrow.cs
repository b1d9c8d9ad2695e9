using UnityEngine;
using UnityEngine.UI;
using Windows.Kinect;

public class MomentumArrow : KinematicArrow
{
    public KinematicJoint KinematicJoint;
    private KinematicJoint kinJoint;
    private KinectSensor _sensor;
    public float Sensitivity = 1.0f;
    public float MinimumMagnitude = -17;

    // Use this for initialization
    void Start()
    {
        if(KinematicJoint != null) { kinJoint = KinematicJoint; }
        else
        {
            // Without an Inspector reference, the KinematicJoint must sit on the grandparent, or
            // Start throws.
            kinJoint = transform.parent.parent.GetComponent<KinematicJoint>();
            if(kinJoint == null)
            {
                throw new MissingComponentException("Cannot find KinematicJoint object : MomentumArrow");
            }
        }
        _sensor = kinJoint.Sensor();
    }

    // Update is called once per frame
    void Update()
    {
        if(PlayerRecognizer.playerIndex == -1) { return; }
        if (kinJoint == null || kinJoint.JointIsLost()) { return; }
        CameraSpacePoint v0 = kinJoint.CurrentPosition;
        // Arrow stem looks bad at 0,0.2.  Just move it back further.
        Vector3 arrowPoint = convertToArrowSpace(_sensor, v0);
        transform.localPosition = new Vector3(arrowPoint.x, arrowPoint.y, -1f);
        // Find Angles between the objects
        Vector3 angles = find3DAngles(CSPMethods.multiply(kinJoint.CurrentVelocity, kinJoint.Mass));

        
        // Get Magnitude of each object
        // 3D Magnitude only works for min/max forces
        float magnitude;
        // Direction follows the current velocity × Mass each frame, while length uses the averaged
        // DisplayedMomentum. E.g. a raw magnitude of 10 halves to 5, and 1 × 5 − 20 = −15, which
        // is above −17, so the arrow shows.
        magnitude = find3DArrowSpaceMagnitude(kinJoint.DisplayedMomentum) / 2.0f;
        // Arrow Physically deteriorates over this mtiple.
        magnitude = Sensitivity * magnitude - 20;
        // Hide the arrow
        if(magnitude < MinimumMagnitude)
        {
            // The arrow is hidden by shrinking rather than deactivating, so Update keeps running
            // and the arrow reappears once momentum grows.
            transform.localEulerAngles = new Vector3(0, 0, angles.z);
            transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        }
        else
        {
            transform.localScale = new Vector3(18f, magnitude, 18f);
            transform.localEulerAngles = new Vector3(0f, 0f, angles.z);
        }
    }

    public void UpdateSensitivity()
    {
        GameObject slider = GameObject.Find("Sensitivity Slider");
        Slider slide = slider.GetComponent<Slider>();
        Sensitivity = slide.value;
    }
}
