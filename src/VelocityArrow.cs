/*
 * Positions, turns and stretches an arrow each frame to show a tracked joint's velocity. Start
 * takes the joint from the inspector field or the grandparent object and caches its sensor. Update
 * then places the arrow at the joint's position in arrow space. It turns the arrow by the z angle
 * of the current velocity and sets its length from the displayed velocity.
 */
using UnityEngine;
using Windows.Kinect;


public class VelocityArrow : KinematicArrow
{
    public KinematicJoint KinematicJoint;
    private KinematicJoint kinJoint;

    private KinectSensor _sensor;
    public float Sensitivity = 1f;
    public float MinimumMagnitude = -17;


    // Use this for initialization
    void Start()
    {
        if (KinematicJoint != null)
        {
            kinJoint = KinematicJoint;
        }

        else
        {
            kinJoint = transform.parent.parent.GetComponent<KinematicJoint>();

            if (kinJoint == null)
            {
                throw new MissingComponentException("Cannot find KinematicJoint object : VelocityArrow");
            }
        }

        _sensor = kinJoint.Sensor();
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerRecognizer.playerIndex != -1 && kinJoint != null && !kinJoint.JointIsLost())
        {
            Vector3 starting3DPoint = KinematicArrow.convertToArrowSpace(_sensor, kinJoint.CurrentPosition);

            transform.localPosition = new Vector3(starting3DPoint.x, starting3DPoint.y, -1);

            Vector3 eulerAngles = KinematicArrow.find3DAngles(kinJoint.CurrentVelocity);
            float vMagnitude = KinematicArrow.find3DArrowSpaceMagnitude(kinJoint.DisplayedVelocity) / 2;

            #region Added for scaling velocity
            // Example: a displayed magnitude of 80 halves to 40, and with Sensitivity 1 the length
            // is 20; when Sensitivity times the halved magnitude falls below 3, the arrow shrinks
            // to a dot.
            vMagnitude = Sensitivity * vMagnitude - 20;
            #endregion

            if (vMagnitude < MinimumMagnitude)
            {
                transform.localEulerAngles = new Vector3(0, 0, eulerAngles.z);
                transform.localScale = new Vector3(.1f, .1f, .1f);
            }

            else
            {
                transform.localScale = new Vector3(15, vMagnitude, 15);
                transform.localEulerAngles = new Vector3(0, 0, eulerAngles.z);
            }
        }
    }

    public void UpdateSensitivity()
    {
        // Throws if no object named Sensitivity Slider exists.
        Sensitivity = GameObject.Find("Sensitivity Slider").GetComponent<UnityEngine.UI.Slider>().value;
    }
}
