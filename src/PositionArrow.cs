using UnityEngine;
using UnityEngine.UI;
using Windows.Kinect;

public class PositionArrow : KinematicArrow {

    public KinematicJoint KinematicJoint;
    private KinematicJoint kinJoint;
    private KinectSensor _sensor;
    /// <summary>
    /// This is private, so only UpdateSensitivity changes it, and the slider must be named
    /// "Sensitivity Slider".
    /// </summary>
    private float Sensitivity = 1.0f;

    // Use this for initialization
    void Start () {
        if (KinematicJoint != null) { kinJoint = KinematicJoint; }
        else
        {
            kinJoint = transform.parent.parent.GetComponent<KinematicJoint>();
            if (kinJoint == null)
            {
                throw new MissingComponentException("Cannot find KinematicJoint object : PositionArrow");
            }
        }
        _sensor = kinJoint.Sensor();
    }

    // Update is called once per frame
    void Update () {
        if (PlayerRecognizer.playerIndex == -1) { return; }
        if (kinJoint == null || kinJoint.JointIsLost()) { return; }
        // Unlike the momentum arrow, this one stays at its parent's origin, pinned at z −1.
        transform.localPosition = new Vector3(0f, 0f, -1f);
        // Find Angles between the objects
        CameraSpacePoint v0 = kinJoint.CurrentPosition;
        // Only the z angle is applied below, so the arrow shows direction in the x-y plane.
        Vector3 angles = find3DAngles(v0);

        // Get Magnitude of each object
        // 3D Magnitude only works for min/max forces
        float magnitude = find2DArrowSpaceMagnitude(_sensor, v0);
        // Arrow Physically deteriorates over this mtiple.
        magnitude = Sensitivity * magnitude - 20;
        // Position only shows as 2D space

        //  Position Arrow is a combination of 3 Objects 
        //      the Base of the Arrow, the head of the arrow, and the Arrow itself
        //      ***BASE being sized relative to magnitude creates a cleaner look.  
        //              Can be connected to 3D movement on X and Y axes (left and right, up and down)
        //      HEAD inherits all transformations of parent arrow object for ease.
        //      ARROW must be sized against the initial position of the Arrow's Head
        transform.Find("ArrowBaseHandle").transform.localScale = new Vector3(1f, magnitude, 1f);
        transform.localEulerAngles = new Vector3(0f, 0f, angles.z);
        // The base y scale is the magnitude and the head sits at twice it, e.g. 5 gives scale 5
        // and offset 10. The child names must match, or Find returns null and this throws.
        transform.Find("ArrowHeadHandle").transform.localPosition = new Vector3(0f, magnitude * 2, 0f);
    }

    public void UpdateSensitivity()
    {
        GameObject slider = GameObject.Find("Sensitivity Slider");
        Slider slide = slider.GetComponent<Slider>();
        Sensitivity = slide.value;
    }
}
