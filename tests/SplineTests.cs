using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The track spline's height at x, and the modifiable values the modifiers change.</summary>
public class SplineTests
{
	static Spline MakeSpline(params Spline.Node[] nodes)
	{
		Spline spline = new GameObject("track").AddComponent<Spline>();
		// The nodes are private. The field name must match the one in Spline, or this throws.
		typeof(Spline).GetField("m_nodes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(spline, nodes);
		return spline;
	}

	[Fact]
	public void HeightFollowsTheNodesAndClampsOutsideThem()
	{
		Spline spline = MakeSpline(
			new Spline.Node { pos = new Vector2(0, 0), autoTangent = true },
			new Spline.Node { pos = new Vector2(10, 10), autoTangent = true },
			new Spline.Node { pos = new Vector2(20, 4), autoTangent = true });
		spline.transform.position = new Vector3(100, 50, 0);

		// Length spans the first to the last node x: 20 - 0.
		Assert.Equal(20f, spline.Length);
		Assert.Equal(5f, spline.GetLocalPos(5).y, 4);
		Assert.Equal(10f, spline.GetLocalPos(10).y, 4);
		// Outside the nodes the height holds at the end nodes' heights (0 and 4).
		Assert.Equal(0f, spline.GetLocalPos(-3).y, 4);
		Assert.Equal(4f, spline.GetLocalPos(25).y, 4);
		Vector3 world = spline.GetWorldPos(5);
		// World position adds the transform's (100, 50) to the local (5, 5).
		Assert.Equal(105f, world.x, 4);
		Assert.Equal(55f, world.y, 4);
	}

	[Fact]
	public void ManualTangentsBendTheCurve()
	{
		Spline spline = MakeSpline(
			new Spline.Node { pos = new Vector2(0, 0), rightTangent = 45 },
			new Spline.Node { pos = new Vector2(10, 0), leftTangent = 0 });
		// Slope tan(45°) times the segment width 10 is 10; the hermite weight of m0 at 0.5 is 0.125.
		Assert.Equal(1.25f, spline.GetLocalPos(5).y, 3);
	}

	[Fact]
	public void ModifiersAddBeforeTheyMultiply()
	{
		ModifiableFloat value = 10f;
		// Registered multiply first, add second, yet the result is (10 + 2) * 1.5 = 18, not 10 *
		// 1.5 + 2 = 17.
		value.multiplyCallback += (ref float v) => v *= 1.5f;
		value.addCallback += (ref float v) => v += 2;
		Assert.Equal(18f, (float)value);
	}
}
