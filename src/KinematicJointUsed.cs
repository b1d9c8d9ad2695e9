using UnityEngine;

public class KinematicJointUsed : MonoBehaviour {

    /// <summary>
    /// Only holds a reference to a joint; Start and Update are empty.
    /// </summary>
    public KinematicJoint KinematicJoint;

	// Use this for initialization
	void Start () {
        
    }

    // Update is called once per frame
    void Update () {
		
	}
}
