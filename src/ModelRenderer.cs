using System;
using UnityEngine;

[ExecuteInEditMode] // So that "Bounds" works in the editor
public class ModelRenderer : MonoBehaviour
{
	public Model model;
	public ModelRenderer[] otherEventHandlers;
	public string initialAnimation;
	public ModelMesh.InitialBoolean[] initialBooleans;
	public ModelMesh.InitialInteger[] initialIntegers;
	public ModelMesh.ModelEvent[] initialEvents;
	public ModelDecorationCategoryMask disabledDecorations;
	public bool hackPreventAnimations;
	public bool hackResetScaleAtRuntime;
	public float scale = 1.0f;

	public Action PreMeshChange;
	public Action PostMeshChange;

	public static Action<ModelRenderer> ModelRendererEnabled;
	public static Action<ModelRenderer> ModelRendererDisabled;
	
	public ModelMesh Mesh { get { return m_meshInstance; } }
	public Bounds Bounds
	{
		get
		{
			return (m_meshInstance) ?
				m_meshInstance.Bounds :
				new Bounds(transform.position, Vector3.zero);
		}
	}
	
	public void StopAnimating()
	{
		if(m_meshInstance)
		{
			m_meshInstance.StopAnimating();
		}
	}
	
	public void ResumeAnimating()
	{
		if(m_meshInstance)
		{
			m_meshInstance.ResumeAnimating();
		}
	}
	
	public void SetLookAtEnabled(bool value)
	{
		if(m_meshInstance)
		{
			m_meshInstance.SetLookAtEnabled(value);
		}
	}
	
	public void SetBool(string parameter, bool value)
	{
		if(m_meshInstance)
		{
			m_meshInstance.SetBool(parameter, value);
		}
	}
	
	public bool GetBool(string parameter)
	{
		return (m_meshInstance) ? m_meshInstance.GetBool(parameter) : false;
	}
	
	public void SetInteger(string parameter, int value)
	{
		if(m_meshInstance)
		{
			m_meshInstance.SetInteger(parameter, value);
		}
	}
	
	public int GetInteger(string parameter)
	{
		return (m_meshInstance) ? m_meshInstance.GetInteger(parameter) : 0;
	}
	
	public bool HasFloat(string parameter)
	{
		return (m_meshInstance) ? m_meshInstance.HasFloat(parameter) : false;
	}
	
	public float GetFloat(string parameter)
	{
		return (m_meshInstance) ? m_meshInstance.GetFloat(parameter) : 0.0f;
	}
	
	public void SetFloat(string parameter, float value)
	{
		if(m_meshInstance)
		{
			m_meshInstance.SetFloat(parameter, value);
		}
	}
	
	public void SetTrigger(string parameter)
	{
		if(m_meshInstance)
		{
			m_meshInstance.SetTrigger(parameter);
		}
	}
	
	/// <summary>
	/// Events go to this instance and then are forwarded to every other handler. Handlers that
	/// reference each other would recurse without end.
	/// </summary>
	public void SendEvents(params ModelMesh.ModelEvent[] modelEvents)
	{
		if(modelEvents.Length == 0)
		{
			return;
		}
		
		if(m_meshInstance)
		{
			for(int n = 0; n < modelEvents.Length; n++)
			{
				m_meshInstance.gameObject.SendMessage("OnModelEvent",
					modelEvents[n], SendMessageOptions.DontRequireReceiver);
			}
		}
		
		if(otherEventHandlers.Length > 0)
		{
			for(int n = 0, count = otherEventHandlers.Length; n < count; n++)
			{
				otherEventHandlers[n].SendEvents(modelEvents);
			}
		}
	}
	
	/// <summary>
	/// Goes through the prefab mesh's VOSource, not the spawned instance.
	/// </summary>
	public void SendVOEvent2D(VOEvent voEvent, bool ignoreChance = true)
	{
		if(model.mesh)
		{
			VOSource voSource = model.mesh.VO;
			if(voSource)
			{
				voSource.HandleVOEvent2D(voEvent, ignoreChance);
			}
		}
	}
	
	public void SetDecorationsEnabled(bool enabled, ModelDecorationCategoryMask mask)
	{
		if(m_meshInstance)
		{
			m_meshInstance.SetDecorationsEnabled(enabled, mask);
		}
	}
	
	public Transform FindNode(string nodeName, bool allowNullReturn = false)
	{
		if(m_meshInstance)
		{
			return m_meshInstance.FindNode(nodeName, allowNullReturn);
		}
		else if(allowNullReturn)
		{
			return null;
		}
		else
		{
			return transform;
		}
	}
	
	/// <summary>
	/// Runs every frame from Update. A rebuild happens only when the prefab identity changes or the
	/// model or mesh is cleared. With no model, the old instance is destroyed and nothing replaces
	/// it, but the callbacks still fire.
	/// </summary>
	public void RefreshMeshInstance()
	{
		if(m_meshInstance)
		{
			if(!model || !model.mesh || model.mesh.GetInstanceID() != m_meshPrefabId)
			{
				if(PreMeshChange != null) PreMeshChange();

				DestroyMeshes();
				CreateMeshInstance();
				InitialiseAnimations();
				SendInitialEvents();

				if(PostMeshChange != null) PostMeshChange();
			}
		}
		else if(model && model.mesh)
		{
			CreateMeshInstance();
			InitialiseAnimations();
			SendInitialEvents();
		}
	}
	
	public void CreateMeshInstance()
	{
		InstantiateMeshes(transform);
	}
	
	//
	// Private
	//
	
	private ModelMesh m_meshInstance;
	private int m_meshPrefabId;
	
	/// <summary>
	/// The prefab instance ID is recorded so that RefreshMeshInstance can detect a swapped mesh.
	/// </summary>
	private void InstantiateMeshes(Transform parent)
	{
		if(!model || !model.mesh)
		{
			return;
		}
		
		m_meshInstance = model.mesh.Instantiate(parent, Vector3.zero,
			Vector3.zero, scale);
		m_meshPrefabId = model.mesh.GetInstanceID();
		
		if(disabledDecorations != 0)
		{
			m_meshInstance.SetDecorationsEnabled(false, disabledDecorations);
		}
		
		// Applied after Instantiate, so this discards the configured scale.
		if(hackResetScaleAtRuntime)
		{
			m_meshInstance.transform.localScale = Vector3.one;
		}
	}
	
	private void SendInitialEvents()
	{
		SendEvents(initialEvents);
	}
	
	private void InitialiseAnimations()
	{
		if(m_meshInstance)
		{
			m_meshInstance.InitialiseAnimation(initialAnimation,
				initialBooleans, initialIntegers);
		}
	}
	
	/// <summary>
	/// At runtime Destroy is deferred, so the old object lingers until the end of the frame. The field still
	/// refers to it until CreateMeshInstance reassigns it.
	/// </summary>
	private void DestroyMeshes()
	{
		if(m_meshInstance)
		{
			if(Application.isPlaying) Destroy(m_meshInstance.gameObject);
			else DestroyImmediate(m_meshInstance.gameObject);
			m_meshPrefabId = 0;
		}
	}
	
	/// <summary>
	/// Builds the instance early. OnEnable's refresh then sees an existing instance and only
	/// re-initialises animation and events.
	/// </summary>
	private void Awake()
	{
		if(!m_meshInstance)
		{
			CreateMeshInstance();
		}
	}

	/// <summary>
	/// Animations and initial events are applied again on every enable, not only when the instance
	/// is first created.
	/// </summary>
	private void OnEnable()
	{
		RefreshMeshInstance();
		InitialiseAnimations();
		SendInitialEvents();
	}

	private void Update()
	{
		RefreshMeshInstance();
	}
}
