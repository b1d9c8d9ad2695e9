using System;
using UnityEngine;
using Vectrosity;

public class VerticalAxis : MonoBehaviour
{
	// Other Variables
	private VectorLine line;
	
	private Vector2 point;
	
	/// <summary>
	/// Holds 1200 points; once full, each new point replaces the oldest.
	/// </summary>
	private CircularBuffer<Vector2> buffer = new CircularBuffer<Vector2>(1200);

	private Transform fixedPos;
	public float t = 150;
	private float increment = 0.1f;
	
	// Horizontal position of the axis; follows the most recently drawn point
	public float xPos;
	
	// Runs on initialization
    void Start()
    {
	    // Find transform; used for repositioning graph
	    fixedPos = GameObject.Find("VectorCanvas").transform;

		// Initialize sine wave
		for (int i = 0; i < buffer.Count; i++)
	    {
		    // Starting at t = 150, the first point is at t = 150.1, spaced 0.1 apart.
		    t += increment;
		    point = new Vector2(t, Mathf.Sin(t));
		    buffer.Add(point);
	    }

	    // Draw sine wave
	    line = new VectorLine("SineLine", buffer.ToList(), 1.0f, LineType.Continuous);
	    line.Draw();
    }
	
	// Runs before rendering
	void LateUpdate()
	{
		t += increment;
		// Scales amplitude by up to 5% to roughen the trace.
		point = new Vector2(t, Mathf.Sin(t) * UnityEngine.Random.Range(1, 1.05f));
	    buffer.Add(point);
	    
	    // Horizontal position; moves linear based on previous position of point
	    fixedPos.position = new Vector2(-(t - 250), 100);
	    
	    // Vertical scale
	    fixedPos.localScale = new Vector2(1, 10);
	    
	    // Set values for line
	    line.drawTransform = fixedPos;
	    // Read after moving the canvas so it matches this frame.
	    xPos = fixedPos.position.x;
	    line.points2 = buffer.ToList();
	    
	    // Update line
	    line.Draw();
	}
}
