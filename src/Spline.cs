using UnityEngine;

public class Spline : MonoBehaviour {
	// The main spline object class only manages the spline data
	// SplineEditor and SplineMeshRenderer take it from there and
	// handle the drawing and genrating the spline mesh.
	
	[SerializeField]
	private Node[] m_nodes; // Nodes in spline
	
	[SerializeField]
	private bool m_updateCollision = true; // Spline has collision or not
	
	[SerializeField]
	private float m_collisionSegmentWidth = 1f; // Width of the boxes for collision on the spline
	
	// Get the length of the spline
	public float Length {
		get {
			// Assumes nodes are sorted by x, so the last node's x is the track's extent, not its
			// curve length.
			return m_nodes.Length > 0 ? m_nodes[m_nodes.Length - 1].pos.x : 0;
		}
	}
	
	// Get the nodes of the spline, I suppose you could use them for something fancy...
	public Node[] Nodes {
		get { return m_nodes; }
	}
	
	// Get the world position of the spline as the input x position
	public Vector3 GetWorldPos(float x) {
		return transform.TransformPoint(GetLocalPos(x));
	}
	
	// Get the local position of the spline as the input x position
	public Vector3 GetLocalPos(float x) {
		return new Vector3(x, EvaluateSpline(x), 0);
	}
	
	// Evaluate the spline's position as the input x position
	private float EvaluateSpline(float x) {
		if(m_nodes.Length == 0) {
			return 0;
		}
		
		// Check if we are before the first node
		if(x <= m_nodes[0].pos.x) {
			return m_nodes[0].pos.y;
		}
		
		// Find the 2 interpolation nodes
		int a = 0;
		// Stops at the first node with x greater than the input, so p0.x <= x < p1.x.
		while(a < m_nodes.Length && x >= m_nodes[a].pos.x) {
			a++;
		}
		
		// Check if we are after the last node
		if(a >= m_nodes.Length) {
			return m_nodes[m_nodes.Length - 1].pos.y;
		}
		
		// Interpolate along a hermite spline between the 2 middle nodes
		Node p0 = m_nodes[a - 1];
		Node p1 = m_nodes[a];
		
		// Ratio lies in [0, 1) and the divisor stays positive while nodes are sorted.
		float ratio = (x - p0.pos.x) / (p1.pos.x - p0.pos.x);
		
		// Handle the combination of both auto and manual tangents
		float length = p1.pos.x - p0.pos.x;
		// Manual tangents are angles in degrees; slope is tan(angle) times the segment width, so 45 degrees
		// on a segment 200 wide gives 200.
		float rt = p0.autoTangent ? p1.pos.y - p0.pos.y : length / Mathf.Cos(p0.rightTangent * Mathf.Deg2Rad) * Mathf.Sin(p0.rightTangent * Mathf.Deg2Rad);
		float lt = p1.autoTangent ? p1.pos.y - p0.pos.y : length / Mathf.Cos(p1.leftTangent * Mathf.Deg2Rad) * Mathf.Sin(p1.leftTangent * Mathf.Deg2Rad);
		
		return InterpolateSpline(p0.pos.y, rt, p1.pos.y, lt, ratio);
	}
	
	// Interpolate the spline between 2 points as equally spaced along the x axis
	private float InterpolateSpline(float p0, float m0, float p1, float m1, float ratio) {
		float r2 = ratio * ratio;
		float r3 = r2 * ratio;
		// Weights here are for p0, p1, m0 and m1 in that order; ratio 0 gives p0 and ratio 1 gives
		// p1.
		float h00 = 2f * r3 - 3f * r2 + 1;
		float h10 = -2f * r3 + 3f * r2;
		float h01 = r3 - 2f * r2 + ratio;
		float h11 = r3 - r2;
		return h00 * p0 + h10 * p1 + h01 * m0 + h11 * m1;
	}
	
	// Spline node data object
	[System.Serializable]
	public class Node {
		public Vector2 pos = Vector2.zero;
		public bool autoTangent;
		public float leftTangent = 0;
		public float rightTangent = 0;
	}
}
