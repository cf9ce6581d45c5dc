using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode] // So that "Bounds" works in the editor
public class ModelMesh : MonoBehaviour
{
	[System.Serializable]
	public class InitialBoolean
	{
		public string name;
		public bool value;
	}
	
	[System.Serializable]
	public class InitialInteger
	{
		public string name;
		public int value;
	}
	
	[System.Serializable]
	public class ModelEvent
	{
		public string name;
	}
	
	[System.Serializable]
	public class FloatParam
	{
		public string name;
		public float defaultValue;
	}
	
	[System.Serializable]
	public class VariantPiece
	{
		public ModelMesh mesh;
		public string node;
		public Vector3 localPosition;
		public Vector3 localRotation;
	}
	
	[System.Serializable]
	public class Variant
	{
		public string name;
		public VariantPiece[] pieces;
	}
	
	[System.Serializable]
	public class Node
	{
		public string name;
		public Transform transform;
	}
	
	[System.Serializable]
	public class Preview
	{
		public string variant;
		public string animation;
		public InitialBoolean[] booleans;
		public InitialInteger[] integers;
	}
	
	//
	// Public
	//
	
	public string category;
	public string iconName;
	public bool combineSkinnedMeshes = true;
	public Animation anim; // Legacy animation system
	public Animator animator; // Mecanim animation system
	public List<FloatParam> floatParams;
	public Node[] nodes;
	public Variant[] variants;
	public Preview preview;
	
	public AnimatorEventHandler AnimEventHandler { get { return m_animatorEventHandler; } }
	public VOSource VO { get { if(!m_voSource) { m_voSource = GetComponent<VOSource>(); } return m_voSource; } }
	
	/// <summary>
	/// Cached on first read and never invalidated here, so renderers added, moved or resized
	/// afterwards are not reflected. Starts as a zero-size box at the transform position, so the
	/// result always contains that point.
	/// </summary>
	public Bounds Bounds
	{
		get
		{
			if(!m_boundsValid)
			{
				m_bounds.center = transform.position;
				m_bounds.extents = Vector3.zero;
				
				foreach(Renderer r in GetComponentsInChildren<Renderer>())
				{
					m_bounds.Encapsulate(r.bounds);
				}
				
				m_boundsValid = true;
			}
			return m_bounds;
		}
	}
	
	/// <summary>
	/// An empty name means the root. An unknown name also falls back to the root unless
	/// allowNullReturn is set, so callers cannot tell "not found" from "root" by default.
	/// </summary>
	public Transform FindNode(string nodeName, bool allowNullReturn = false)
	{
		if(nodeName == string.Empty)
		{
			return transform;
		}
		
		foreach(Node node in nodes)
		{
			if(node.name == nodeName)
			{
				return node.transform;
			}
		}
		
		return (allowNullReturn) ? null : transform;
	}
	
	/// <summary>
	/// The legacy Animation takes precedence; the Animator is only toggled when no Animation is
	/// assigned.
	/// </summary>
	public void StopAnimating()
	{
		if(anim)
		{
			anim.Stop();
		}
		else if(animator)
		{
			animator.enabled = false;
		}
	}
	
	public void ResumeAnimating()
	{
		if(anim)
		{
			anim.Play();
		}
		else if(animator)
		{
			animator.enabled = true;
		}
	}
	
	/// <summary>
	/// Stored so that OnModelLookChanged can combine it with the animator's own look flag.
	/// </summary>
	public void SetLookAtEnabled(bool value)
	{
		m_lookAtEnabled = value;
		
		if(m_lookNode)
		{
			m_lookNode.IsLookAtEnabled = value;
		}
	}
	
	public void SetBool(string parameter, bool value)
	{
		if(animator)
		{
			animator.SetBool(parameter, value);
		}
	}
	
	public bool GetBool(string parameter)
	{
		return (animator) ? animator.GetBool(parameter) : false;
	}
	
	public void SetInteger(string parameter, int value)
	{
		if(animator)
		{
			animator.SetInteger(parameter, value);
		}
	}
	
	public int GetInteger(string parameter)
	{
		return (animator) ? animator.GetInteger(parameter) : 0;
	}
	
	/// <summary>
	/// Checks the declared floatParams list, not the Animator, so this can report true even when no
	/// animator is assigned.
	/// </summary>
	public bool HasFloat(string parameter)
	{
		return (floatParams.Find(p => p.name == parameter) != null);
	}
	
	public float GetFloat(string parameter)
	{
		return (animator) ? animator.GetFloat(parameter) : 0.0f;
	}
	
	public void SetFloat(string parameter, float value)
	{
		if(animator)
		{
			animator.SetFloat(parameter, value);
		}
	}
	
	public void SetTrigger(string parameter)
	{
		if(animator)
		{
			animator.SetTrigger(parameter);
		}
	}
	
	/// <summary>
	/// Each decoration's category is an index into the mask: category 3 tests bit 1 &lt;&lt; 3 = 8.
	/// </summary>
	public void SetDecorationsEnabled(bool enabled, ModelDecorationCategoryMask decorationCategoryMask)
	{
		foreach(ModelDecoration decoration in m_decorations)
		{
			if((1 << (int)decoration.Category & (int)decorationCategoryMask) != 0)
			{
				decoration.enabled = enabled;
			}
		}
	}
	
	/// <summary>
	/// Offsets are applied on top of the prefab's own local transform, and scale multiplies the
	/// prefab's local scale. The child is moved to the parent's layer so that layer-based cameras
	/// and culling see it.
	/// </summary>
	public ModelMesh Instantiate(Transform parent, Vector3 localPosition, Vector3 localRotation, float scale)
	{
		ModelMesh instance = (ModelMesh)Instantiate(this);
		instance.name = name;
		instance.transform.parent = parent;
		instance.transform.localPosition = transform.localPosition + localPosition;
		instance.transform.localRotation = Quaternion.Euler(localRotation) * transform.localRotation;
		instance.transform.localScale *= scale;
		
		TransformUtils.SetLayerRecursively(instance.transform, parent.gameObject.layer);
		
		// Remembered so that variant pieces created later by SetVariant get the same scale.
		instance.m_scale = scale;
		
		return instance;
	}
	
	/// <summary>
	/// Only the first variant with a matching name is used; an unknown name does nothing. Pieces
	/// from an earlier call are not removed here.
	/// </summary>
	public void SetVariant(string variantName)
	{
		foreach(Variant variant in variants)
		{
			if(variant.name == variantName)
			{
				m_variantMeshes = new ModelMesh[variant.pieces.Length];
				
				for(int m = 0; m < variant.pieces.Length; m++)
				{
					Transform parent = FindNode(variant.pieces[m].node);
					m_variantMeshes[m] = variant.pieces[m].mesh.Instantiate(parent,
						variant.pieces[m].localPosition, variant.pieces[m].localRotation, m_scale);
				}
				
				break;
			}
		}
	}
	
	/// <summary>
	/// The legacy clip is played only if it exists; otherwise the Mecanim parameters are set
	/// instead, never both.
	/// </summary>
	public void InitialiseAnimation(string initialAnimation, InitialBoolean[] initialBooleans, InitialInteger[] initialIntegers)
	{
		if(anim && anim.GetClip(initialAnimation) != null)
		{
			anim.Play(initialAnimation);
		}
		else if(animator)
		{
			if(initialBooleans != null)
			{
				foreach(InitialBoolean initialBoolean in initialBooleans)
				{
					SetBool(initialBoolean.name, initialBoolean.value);
				}
			}

			if(initialIntegers != null)
			{
				foreach(InitialInteger initialInteger in initialIntegers)
				{
					SetInteger(initialInteger.name, initialInteger.value);
				}
			}
		}
		
		// Suppress Mecanim blending warnings
		if(animator)
		{
			animator.logWarnings = false;
		}
	}
	
	//
	// Private
	//
	
	private float m_scale = 1.0f;
	private ModelMesh[] m_variantMeshes;
	private Bounds m_bounds;
	private bool m_boundsValid = false;
	private ModelDecoration[] m_decorations;
	private AnimatorEventHandler m_animatorEventHandler;
	private VOSource m_voSource;
	private ModelLookNode m_lookNode;
	private bool m_lookAtEnabled = true;

	/// <summary>
	/// Look-at stays on only while both this model and the animator event allow it.
	/// </summary>
	private void OnModelLookChanged(bool lookAtEnabled)
	{
		m_lookNode.IsLookAtEnabled = m_lookAtEnabled && lookAtEnabled;
	}
	
	private void Awake()
	{
		m_decorations = GetComponents<ModelDecoration>();
		m_animatorEventHandler = (animator) ? animator.GetComponent<AnimatorEventHandler>() : null;
		m_lookNode = GetComponent<ModelLookNode>();

		// The subscription needs both components, so a model without a look node never receives
		// look changes.
		if(m_animatorEventHandler && m_lookNode)
		{
			m_animatorEventHandler.ModelLookChanged += OnModelLookChanged;
		}
	}
}
