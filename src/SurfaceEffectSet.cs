using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the SurfaceEffect entries as a list on a component.
/// </summary>
public class SurfaceEffectSet : MonoBehaviour
{
	public List<SurfaceEffect> list = new List<SurfaceEffect>();
}
