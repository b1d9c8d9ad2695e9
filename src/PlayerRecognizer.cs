/*
 * Picks one tracked body as the player and shares its slot and the body manager through static
 * fields. While no player is chosen (-1), each frame searches for the first tracked body with its
 * left hand above its head. Once a player is chosen, the index returns to -1 as soon as that body
 * slot is empty or untracked.
 */
using UnityEngine;
using Windows.Kinect;

public class PlayerRecognizer : MonoBehaviour {

    [System.NonSerialized]
    public static int playerIndex;

    [SerializeField]
    GameObject BodySourceManager;
    [System.NonSerialized]
    public static BodySourceManager _bodyManager;

    // Use this for initialization
    void Start()
    {
        // Any restart of this component clears the current player choice.
        playerIndex = -1;
        if (BodySourceManager != null)
            _bodyManager = BodySourceManager.GetComponent < BodySourceManager > ();
    }

    // Update is called once per frame
    void Update()
    {
        if (_bodyManager == null || _bodyManager.BodyList == null) { return; }
        if (playerIndex == -1) { findPlayer(); }
        else { checkTrackingState(); }
    }

    private void findPlayer()
    {
        // For loop in try/catch to account for possibility of MissingReferenceAccess
        //      Exception when gameObject not actually filled with data.
        try
        {
            foreach (Body body in _bodyManager.BodyList)
            {
                if (body == null) { continue; }
                if (!body.IsTracked) { continue; }
                if (leftHandRaised(body))
                {
                    // This is the slot position that KinematicJoint uses to look up its body in
                    // BodyList.
                    playerIndex = System.Array.IndexOf(_bodyManager.BodyList, body);
                    break;
                }
            }
        }
        catch (MissingReferenceException) { }
    }

    private void checkTrackingState()
    {
        if (playerIndex == -1) { return; }
        // Losing the body only clears the choice. A new player must raise a hand again.
        if (_bodyManager.BodyList[playerIndex] == null || !_bodyManager.BodyList[playerIndex].IsTracked)
        {
            playerIndex = -1;
        }
    }

    private bool leftHandRaised(Body body)
    {
        Joint HandLeft = body.Joints[JointType.HandLeft];
        Joint Head = body.Joints[JointType.Head];
        // Compares camera-space heights, where a larger Y is higher.
        if (HandLeft.Position.Y > Head.Position.Y)
        {
            return true;
        }
        return false;
    }

    public void resetPlayer()
    {
        playerIndex = -1;
    }
}
