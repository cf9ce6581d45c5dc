using UnityEngine;
using System;

/// <summary>
/// The player character
/// </summary>
public class Actor_Snowball : Actor
{
	/// <summary>
	/// Invoked for every snowball whenever its radius actually changes, with growth as a 0..1
	/// fraction between minRadius and maxRadius.
	/// </summary>
	public delegate void GrownCallback( Actor_Snowball player, float currentGrowthPercent );
	public static GrownCallback Grown;
	
	[Serializable]
	public class ExpandNode
	{
		public Transform node;
		public float offsetAngle = 0f;
		public float maxOffsetDistance = 1f;
		
		private Vector3 m_initialPos;
		private Vector3 m_offsetDir;
		
		/// <summary>
		/// Captures the rest position, so it must run before any Offset call; Awake does this.
		/// </summary>
		public void Init()
		{
			m_initialPos = node.localPosition;
			m_offsetDir = GeometryUtils.DirFromAngle( offsetAngle );
		}
		
		/// <summary>
		/// Moves along the fixed direction by at most maxOffsetDistance; only the upper end is
		/// capped.
		/// </summary>
		public void Offset( float amount )
		{
			node.localPosition = m_initialPos + m_offsetDir * Mathf.Min( maxOffsetDistance, amount );
		}
	}
	
	public Transform growOffsetNode = null;	// Node to move for growing
	public Transform rotationNode = null;	// Node to rotate
	public Transform scaleNode = null;	// Node to change scale
	public ExpandNode[] expandNodes = null;
	public ModifiableFloat growRate = 0.5f;
	
	public float minRadius = 1f;
	public float maxRadius = 2f;
	public float minRotationSpeed = 90f;
	public float maxRotationSpeed = 360f;
	public float rotationSpeedMultiplier = 1f;
	public float minJumpImpulse = 10f;
	public float maxJumpImpulse = 20f;
	public float groundAcceleration = 10f;
	public float groundSuction = 10f;
	public float groundRotationFriction = 5f;
	public float airRotationDrag = 1f;

	public SnowballRumbleSounds rumbleSounds = null;

	private CircleCollider2D m_circleCollider = null;
	private float m_jumpInput = 0f;
	private float m_groundSpeed = 0f;
	private float m_rotationSpeed = 0f;
	private float m_airTimer = 0f;
	private float m_visualRadius = 0f;
	
	/// <summary>
	/// Get or set the input from the player attempting to lift off the floor
	/// </summary>
	public override float LiftInput
	{
		get
		{
			return base.LiftInput;
		}
		set
		{
			// Only the rising edge of input while grounded queues a jump, so holding the button
			// does not jump again on landing.
			if( value > 0f && LiftInput == 0f && OnGround ) // If we've got lift input for the first time and we're on the ground then jump!
			{
				m_jumpInput = 1f;
			}
			base.LiftInput = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the rotation speed around the centre
	/// </summary>
	/// <value>The rotation speed.</value>
	public float RotationSpeed
	{
		get { return m_rotationSpeed; }
		set { m_rotationSpeed = value; }
	}

	/// <summary>
	/// Gets the size of the snow ball currently
	/// </summary>
	public float CurrentRadius { get { return m_visualRadius; } }
	public Vector3 Centre { get { return growOffsetNode.position; } }

	/// <summary>
	/// Grow the snow ball by a given amount
	/// </summary>
	/// <param name="growAmount">Grow amount.</param>
	public void Grow( float growAmount )
	{
		float prevSize = m_visualRadius;
		m_visualRadius = Mathf.Min( m_visualRadius + growAmount, maxRadius );

		if( growOffsetNode )
		{
			// Raised by the radius gained over minRadius, so at minRadius it sits at zero, as
			// OnEnable sets it.
			growOffsetNode.localPosition = new Vector3( 0f, m_visualRadius - minRadius );
		}
		if( scaleNode )
		{
			scaleNode.localScale = Vector3.one * m_visualRadius;
		}
		
		// Callbacks
		if( prevSize != m_visualRadius )
		{
			// With minRadius 1 and maxRadius 2, a radius of 1.5 gives 0.5. The 0.01 floor avoids
			// dividing by zero when both radii are equal.
			float growPercent = ( m_visualRadius - minRadius ) / Mathf.Max( maxRadius - minRadius, 0.01f );
			if( rumbleSounds ) rumbleSounds.GrowPercentage = growPercent;
			if( Grown != null ) Grown( this, growPercent );
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		m_circleCollider = gameObject.GetComponent<CircleCollider2D>();

		ListUtils.ForEach<ExpandNode>( expandNodes, n => n.Init() );
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();

		// Resets growth and spin so a re-enabled ball starts again from minRadius.
		m_jumpInput = 0f;
		m_groundSpeed = 0f;
		m_airTimer = 0f;
		m_visualRadius = minRadius;
		
		if( rumbleSounds )
		{
			rumbleSounds.GrowPercentage = 0f;
		}
		if( growOffsetNode )
		{
			growOffsetNode.localPosition = Vector3.zero;
		}
		if( scaleNode )
		{
			scaleNode.localScale = Vector3.one * minRadius;
		}

		m_rotationSpeed = minRotationSpeed;
	}
	
	protected override void OnUpdateMovement()
	{
		base.OnUpdateMovement();
		
		// Suction is dropped while lift is held or a jump is queued, so it does not hold the ball
		// down against the jump.
		if( LiftInput > 0f || m_jumpInput > 0f )
		{
			CurrentGroundSuction = 0f;
		}
		else
		{
			CurrentGroundSuction = groundSuction;
		}

		// Normalise speed between 0 and 1
		float forwardSpeed = Vector3.Dot( transform.right, Velocity );
		// Moving backwards clamps to 0, giving the minimum jump impulse. With impulses of 10 and
		// 20, half of maxSpeed gives 15.
		float normalisedSpeed = Mathf.Clamp( forwardSpeed / (float)basePhysics.maxSpeed, 0f, 1f );

		if( OnGround )
		{
			// Jump!
			if( m_jumpInput > 0f )
			{
				// Work out the impulse from the current forward speed
				float impulseAmount = Mathf.Lerp( minJumpImpulse, maxJumpImpulse, normalisedSpeed );
				// Cleared here so the queued jump is applied only once.
				m_jumpInput = 0f;
				
				ApplyJumpImpulse( new Vector2( 0f, impulseAmount ) );

				if( ActorJumped != null )
                {
                	ActorJumped( this );
                }
			}
			
			// Accelerate along tangent of ground
			Vector2 right = GeometryUtils.RotateRight( LastGroundContactNormal );
			m_groundSpeed = Vector2.Dot( right, Velocity );
			if( m_groundSpeed < basePhysics.maxSpeed )
			{
				// Adds at most the gap to maxSpeed, so acceleration never overshoots it. At
				// maxSpeed 10 and speed 9.9, a 0.2 step is cut to 0.1.
				float speedDecay = Mathf.Min( basePhysics.maxSpeed - m_groundSpeed, groundAcceleration * Time.deltaTime );
				Velocity += ( right * speedDecay );
			}
			
			// Growth only happens while rolling on the ground.
			if( scaleNode || growOffsetNode )
			{
				float growAmount = (float)growRate * Time.deltaTime;
				Grow( growAmount );
			}
			
			m_airTimer = 0f;
		}
		else
		{
			m_groundSpeed = 0f;
			m_airTimer += Time.deltaTime;
		}

		if( rumbleSounds ) rumbleSounds.IsOnGround = OnGround;
	}
	
	/// <summary>
	/// Update the visuals based on collisions, current speed, etc
	/// </summary>
	protected override void OnUpdateVisuals()
	{
		base.OnUpdateVisuals();
		
		// Determine rotation speed
		if( m_groundSpeed > 0f ) // Rolling normally
		{
			// Convert the current movement speed in to an rpm
			float circumference = Mathf.PI * 2 * m_visualRadius;
			// Degrees per second from revolutions per second times 360. At radius 1, a speed of 2π
			// gives 360, then clamped to the rotation range.
			float idealRPM = Mathf.Clamp( ( m_groundSpeed / circumference ) * 360, minRotationSpeed, maxRotationSpeed );
			
			m_rotationSpeed = Mathf.Lerp( m_rotationSpeed, idealRPM, groundRotationFriction * Time.deltaTime );
		}
		else // Air drag
		{
			// Zero or backward ground speed also lands here. The floor at minRotationSpeed keeps
			// the ball always spinning.
			m_rotationSpeed = Mathf.Max( Mathf.Lerp( m_rotationSpeed, 0f, airRotationDrag * Time.deltaTime ), minRotationSpeed );
		}
		
		// Rotate
		rotationNode.rotation *= Quaternion.AngleAxis( -m_rotationSpeed * Time.deltaTime * rotationSpeedMultiplier, Vector3.forward );

		float visualOffset = m_visualRadius - minRadius;
		ListUtils.ForEach<ExpandNode>( expandNodes, n => n.Offset( visualOffset ) );
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		Gizmos.color = Color.red;
		foreach( ExpandNode node in expandNodes )
		{
			// Draws a one-unit line in each node's offset direction, expressed in its parent's
			// space.
			Gizmos.DrawLine( node.node.position, node.node.position + node.node.parent.TransformDirection( GeometryUtils.DirFromAngle( node.offsetAngle ) ) );
		}
	}
}
