// Stand-in for GoKit (the tweening library): the animated values of a tween. Named properties are
// reached by reflection, as GoKit does.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One animated value: reads its start when the tween begins, then sets start + change * eased.
/// </summary>
internal abstract class GoTweenProperty
{
	internal bool m_hasBegun;

	internal abstract void Begin(object target);

	internal abstract void Set(object target, float eased);

	/// <summary>
	/// Position, local position, scale or local Euler angles of a Transform.
	/// </summary>
	internal class TransformVector : GoTweenProperty
	{
		internal enum Kind
		{
			Position,
			LocalPosition,
			Scale,
			LocalRotation
		}

		private readonly Kind m_kind;
		private readonly Vector3 m_endValue;
		private readonly bool m_isRelative;
		private Vector3 m_start;
		private Vector3 m_change;

		internal TransformVector(Kind kind, Vector3 endValue, bool isRelative)
		{
			m_kind = kind;
			m_endValue = endValue;
			m_isRelative = isRelative;
		}

		internal override void Begin(object target)
		{
			Transform transform = (Transform)target;
			switch (m_kind)
			{
			case Kind.Position: m_start = transform.position; break;
			case Kind.LocalPosition: m_start = transform.localPosition; break;
			case Kind.Scale: m_start = transform.localScale; break;
			default:
				// Angles are read as -180..180 so a small turn either side of zero stays small.
				Vector3 angles = transform.localEulerAngles;
				m_start = new Vector3(Mathf.DeltaAngle(0f, angles.x), Mathf.DeltaAngle(0f, angles.y), Mathf.DeltaAngle(0f, angles.z));
				break;
			}
			m_change = m_isRelative ? m_endValue : m_endValue - m_start;
			m_hasBegun = true;
		}

		internal override void Set(object target, float eased)
		{
			Transform transform = (Transform)target;
			Vector3 value = m_start + m_change * eased;
			switch (m_kind)
			{
			case Kind.Position: transform.position = value; break;
			case Kind.LocalPosition: transform.localPosition = value; break;
			case Kind.Scale: transform.localScale = value; break;
			default: transform.localEulerAngles = value; break;
			}
		}
	}

	/// <summary>
	/// The Euler angles of a Transform, or its local ones, moved by a random offset that shrinks to
	/// nothing; the start angles again at either end of the tween.
	/// </summary>
	internal class Shake : GoTweenProperty
	{
		private readonly Vector3 m_magnitude;
		private readonly int m_frameMod;
		private readonly bool m_isLocal;
		private Vector3 m_start;
		private int m_frame;

		internal Shake(Vector3 magnitude, int frameMod, bool isLocal)
		{
			m_magnitude = magnitude;
			m_frameMod = Math.Max(frameMod, 1);
			m_isLocal = isLocal;
		}

		internal override void Begin(object target)
		{
			Transform transform = (Transform)target;
			m_start = m_isLocal ? transform.localEulerAngles : transform.eulerAngles;
			m_frame = 0;
			m_hasBegun = true;
		}

		internal override void Set(object target, float eased)
		{
			Vector3 value = m_start;
			if (eased > 0f && eased < 1f)
			{
				if (m_frame++ % m_frameMod != 0)
				{
					return;
				}
				Vector3 range = m_magnitude * (1f - eased);
				value += new Vector3(UnityEngine.Random.Range(-range.x, range.x), UnityEngine.Random.Range(-range.y, range.y), UnityEngine.Random.Range(-range.z, range.z));
			}
			Transform transform = (Transform)target;
			if (m_isLocal)
			{
				transform.localEulerAngles = value;
			}
			else
			{
				transform.eulerAngles = value;
			}
		}
	}

	/// <summary>
	/// A float, int or Color field or property of the target, by name.
	/// </summary>
	internal class Named : GoTweenProperty
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private readonly string m_name;
		private readonly object m_endValue;
		private readonly bool m_isRelative;
		private PropertyInfo m_property;
		private FieldInfo m_field;
		private object m_start;

		internal Named(string name, object endValue, bool isRelative)
		{
			m_name = name;
			m_endValue = endValue;
			m_isRelative = isRelative;
		}

		internal override void Begin(object target)
		{
			Type type = target.GetType();
			m_property = type.GetProperty(m_name, Flags);
			if (m_property == null)
			{
				m_field = type.GetField(m_name, Flags);
			}
			m_start = m_property != null ? m_property.GetValue(target) : m_field.GetValue(target);
			m_hasBegun = true;
		}

		internal override void Set(object target, float eased)
		{
			object value;
			if (m_endValue is Color)
			{
				Color start = (Color)m_start;
				Color change = m_isRelative ? (Color)m_endValue : (Color)m_endValue - start;
				value = start + change * eased;
			}
			else if (m_endValue is int)
			{
				int start = (int)m_start;
				int change = m_isRelative ? (int)m_endValue : (int)m_endValue - start;
				value = (int)Math.Round(start + change * eased);
			}
			else
			{
				float start = (float)m_start;
				float change = m_isRelative ? (float)m_endValue : (float)m_endValue - start;
				value = start + change * eased;
			}
			if (m_property != null)
			{
				m_property.SetValue(target, value);
			}
			else
			{
				m_field.SetValue(target, value);
			}
		}
	}
}
