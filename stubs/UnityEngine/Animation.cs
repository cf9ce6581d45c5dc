// Stands in for UnityEngine's Animation, AnimationClip, AnimationState, Animator and ParticleSystem: holders that track play state and time; nothing is posed or drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationClip : Object
	{
		public float length = 1f;
		public float frameRate = 30f;
		public WrapMode wrapMode;
		public bool legacy = true;
		public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
		public Bounds localBounds;
		[NonSerialized] List<AnimationEvent> m_events = new List<AnimationEvent>();
		public AnimationEvent[] events { get { return m_events.ToArray(); } set { m_events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); } }
		public void AddEvent(AnimationEvent evt) { m_events.Add(evt); }
		/// <summary>
		/// SetCurve, ClearCurves and SampleAnimation do nothing here. In Unity they add or clear
		/// curves and pose the object.
		/// </summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
		public void ClearCurves() { }
		public void SampleAnimation(GameObject go, float time) { }
	}

	public sealed class AnimationState
	{
		internal Animation m_owner;
		internal float m_startTime;
		internal float m_timeOffset;
		internal bool m_playing;

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time
		{
			get { return m_playing ? (Time.time - m_startTime) * speed + m_timeOffset : m_timeOffset; }
			set { m_timeOffset = value; m_startTime = Time.time; }
		}
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}
		public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }

		internal WrapMode EffectiveWrap { get { return wrapMode != WrapMode.Default ? wrapMode : (clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_owner.wrapMode); } }

		internal bool Running
		{
			get
			{
				if (!m_playing) return false;
				WrapMode w = EffectiveWrap;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
				if (speed >= 0f ? time >= length : time <= 0f) { m_playing = false; enabled = false; }
				return m_playing;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public bool animatePhysics;
		public AnimationCullingType cullingType;
		public Bounds localBounds;
		internal AnimationClip[] m_clips = new AnimationClip[0];
		[NonSerialized] Dictionary<string, AnimationState> m_states;

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_states == null)
				{
					m_states = new Dictionary<string, AnimationState>();
					if (clip != null) AddState(clip, clip.name);
					foreach (AnimationClip c in m_clips) if (c != null) AddState(c, c.name);
				}
				return m_states;
			}
		}

		AnimationState AddState(AnimationClip c, string stateName)
		{
			AnimationState s = new AnimationState { clip = c, name = stateName, m_owner = this };
			m_states[stateName] = s;
			return s;
		}

		internal override void OnActivated() { if (playAutomatically && clip != null && m_enabled) Play(); }

		public AnimationState this[string name] { get { AnimationState s; return name != null && States.TryGetValue(name, out s) ? s : null; } }

		public bool isPlaying { get { foreach (AnimationState s in States.Values) if (s.Running) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Running; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		/// <summary>
		/// The mode is ignored and every other state is stopped, whatever its layer. In Unity,
		/// StopSameLayer stops only the same layer.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState other in States.Values) if (other != s) { other.m_playing = false; other.enabled = false; }
			s.m_playing = true;
			s.enabled = true;
			s.m_timeOffset = s.speed < 0f ? s.length : 0f;
			s.m_startTime = Time.time;
			return true;
		}
		/// <summary>
		/// CrossFade and Blend switch at once here. Unity fades over fadeLength, and Blend leaves
		/// other states playing.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
		public void Blend(string animation) { Play(animation); }
		public void Blend(string animation, float targetWeight, float fadeLength) { Play(animation); }
		/// <summary>
		/// The queued variants play at once here. Unity waits for the current animation and returns
		/// a new copy of the state.
		/// </summary>
		public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
		public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return this[animation]; }
		public AnimationState CrossFadeQueued(string animation) { Play(animation); return this[animation]; }
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { Play(animation); return this[animation]; }
		public void Stop() { foreach (AnimationState s in States.Values) { s.m_playing = false; s.enabled = false; s.m_timeOffset = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.m_playing = false; s.enabled = false; s.m_timeOffset = 0f; } }
		public void Rewind() { foreach (AnimationState s in States.Values) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
		/// <summary>
		/// Does nothing here, where Unity applies the current animation state to the object.
		/// </summary>
		public void Sample() { }
		public void AddClip(AnimationClip clip, string newName) { States.Remove(newName); AddState(clip, newName); }
		/// <summary>
		/// The frame range is ignored here. Unity uses only those frames of the clip.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }
		public void RemoveClip(string clipName) { States.Remove(clipName); }
		public void RemoveClip(AnimationClip clip) { foreach (string key in new List<string>(States.Keys)) if (States[key].clip == clip) States.Remove(key); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }
		public int GetClipCount() { return States.Count; }
		public void SyncLayer(int layer) { }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(States.Values).GetEnumerator(); }
	}

	//---------------------------------------------------------------------
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public sealed class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
		public int nameHash { get { return Animator.StringToHash(name); } }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal int m_hash;
		internal float m_normalizedTime;
		internal float m_length;
		public bool IsName(string name) { return Animator.StringToHash(name) == m_hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == m_hash; }
		/// <summary>
		/// Here IsTag is always false, and speed, speedMultiplier and loop are fixed. Unity reads
		/// them from the current state.
		/// </summary>
		public bool IsTag(string tag) { return false; }
		public int fullPathHash { get { return m_hash; } }
		public int nameHash { get { return m_hash; } }
		public int shortNameHash { get { return m_hash; } }
		public float normalizedTime { get { return m_normalizedTime; } }
		public float length { get { return m_length; } }
		public float speed { get { return 1f; } }
		public float speedMultiplier { get { return 1f; } }
		public int tagHash { get { return 0; } }
		public bool loop { get { return false; } }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	/// Parameters hold what the game sets; Play/CrossFade record the current state.
	public sealed class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public bool applyRootMotion;
		public bool logWarnings = true;
		public bool fireEvents = true;
		public bool keepAnimatorControllerStateOnDisable;
		public AnimatorUpdateMode updateMode;
		public AnimatorCullingMode cullingMode;
		public Avatar avatar;
		[NonSerialized] Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		[NonSerialized] HashSet<string> m_triggers = new HashSet<string>();
		[NonSerialized] Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();
		[NonSerialized] int m_stateHash;
		[NonSerialized] float m_stateStart;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "") h = (h ^ c) * 16777619;
				return h;
			}
		}

		string NameOf(int id)
		{
			foreach (string k in m_parameters.Keys) if (StringToHash(k) == id) return k;
			foreach (string k in m_triggers) if (StringToHash(k) == id) return k;
			return "#" + id;
		}

		public bool isInitialized { get { return gameObject != null && gameObject.activeInHierarchy; } }
		public bool hasBoundPlayables { get { return runtimeAnimatorController != null; } }
		public int layerCount { get { return 1; } }
		public int parameterCount { get { return m_parameters.Count; } }
		public AnimatorControllerParameter[] parameters
		{
			get
			{
				List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
				foreach (KeyValuePair<string, object> p in m_parameters)
				{
					list.Add(new AnimatorControllerParameter { name = p.Key, type = p.Value is bool ? AnimatorControllerParameterType.Bool : p.Value is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Float });
				}
				return list.ToArray();
			}
		}

		T Get<T>(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

		/// <summary>
		/// Any name is stored here. Unity sets only parameters the controller defines, and warns
		/// otherwise.
		/// </summary>
		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
		public bool GetBool(string name) { return Get<bool>(name); }
		public bool GetBool(int id) { return GetBool(NameOf(id)); }
		public void SetInteger(string name, int value) { m_parameters[name] = value; }
		public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
		public int GetInteger(string name) { return Get<int>(name); }
		public int GetInteger(int id) { return GetInteger(NameOf(id)); }
		public void SetFloat(string name, float value) { m_parameters[name] = value; }
		public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
		/// <summary>
		/// Damping is ignored and the value is set at once. Unity moves toward it over dampTime.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return Get<float>(name); }
		public float GetFloat(int id) { return GetFloat(NameOf(id)); }
		/// <summary>
		/// Triggers are only recorded here. Unity clears one when a transition consumes it.
		/// </summary>
		public void SetTrigger(string name) { m_triggers.Add(name); }
		public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
		public void ResetTrigger(string name) { m_triggers.Remove(name); }
		public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }
		public bool IsParameterControlledByCurve(string name) { return false; }

		public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		/// <summary>
		/// Layer and normalizedTime are ignored here, so the state always starts from time 0.
		/// </summary>
		public void Play(int stateNameHash, int layer, float normalizedTime) { m_stateHash = stateNameHash; m_stateStart = Time.time; }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName); }
		public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName); }
		/// <summary>
		/// Always true here. Unity answers false for a state the controller lacks.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) { return true; }

		/// <summary>
		/// Length is fixed at 1 and normalizedTime grows without wrapping. Unity uses the state's
		/// clip length.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_hash = m_stateHash, m_length = 1f, m_normalizedTime = (Time.time - m_stateStart) * speed }; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		/// <summary>
		/// Always empty here. Unity lists the clips playing.
		/// </summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
		public bool IsInTransition(int layerIndex) { return false; }
		public float GetLayerWeight(int layerIndex) { float w; return m_layerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f); }
		public void SetLayerWeight(int layerIndex, float weight) { m_layerWeights[layerIndex] = weight; }
		public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : ""; }
		public int GetLayerIndex(string layerName) { return layerName == "Base Layer" ? 0 : -1; }
		public void Update(float deltaTime) { }
		public void Rebind() { }
		public void StopPlayback() { }
		public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }
	}

	public class Avatar : Object { public bool isValid { get { return true; } } public bool isHuman { get { return false; } } }
	public enum HumanBodyBones { Hips = 0, Head = 10, LeftHand = 17, RightHand = 18 }

	//---------------------------------------------------------------------
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
	public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

	[Serializable]
	public struct MinMaxCurve
	{
		public ParticleSystemCurveMode mode;
		public float constant;
		public float constantMin;
		public float constantMax;
		public float curveMultiplier;
		public AnimationCurve curve;
		public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constantMax = constant; curveMultiplier = 1f; curve = null; }
		public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; curveMultiplier = 1f; curve = null; }
		public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		public float Evaluate(float time) { return mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier : constant; }
	}

	[Serializable]
	public struct MinMaxGradient
	{
		public Color color;
		public Color colorMin;
		public Color colorMax;
		public Gradient gradient;
		public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; gradient = null; }
		public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		public Mesh mesh;
		public float lengthScale = 2f;
		public float velocityScale;
		public float maxParticleSize = 0.5f;
	}

	/// Holds its settings and the particles emitted (they do not move or age); play state is tracked.
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float remainingLifetime { get; set; }
			public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }
			public float startLifetime { get; set; }
			public float startSize { get; set; }
			public Vector3 startSize3D { get; set; }
			public float rotation { get; set; }
			public Vector3 rotation3D { get; set; }
			public float angularVelocity { get; set; }
			public Color32 startColor { get; set; }
			public Color32 color { get { return startColor; } set { startColor = value; } }
			public uint randomSeed { get; set; }
			public Vector3 axisOfRotation { get; set; }
			public float size { get { return startSize; } set { startSize = value; } }
		}

		public struct EmitParams
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float startLifetime { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }
			public bool applyShapeToPosition { get; set; }
		}

		public struct MainModule
		{
			internal ParticleSystem m_ps;
			public float duration { get { return m_ps.duration; } set { m_ps.duration = value; } }
			public bool loop { get { return m_ps.loop; } set { m_ps.loop = value; } }
			public bool playOnAwake { get { return m_ps.playOnAwake; } set { m_ps.playOnAwake = value; } }
			public int maxParticles { get { return m_ps.maxParticles; } set { m_ps.maxParticles = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return m_ps.simulationSpace; } set { m_ps.simulationSpace = value; } }
			public float simulationSpeed { get { return m_ps.playbackSpeed; } set { m_ps.playbackSpeed = value; } }
			public MinMaxCurve startLifetime { get { return m_ps.m_startLifetime; } set { m_ps.m_startLifetime = value; } }
			public MinMaxCurve startSpeed { get { return m_ps.m_startSpeed; } set { m_ps.m_startSpeed = value; } }
			public MinMaxCurve startSize { get { return m_ps.m_startSize; } set { m_ps.m_startSize = value; } }
			public MinMaxCurve startRotation { get { return m_ps.m_startRotation; } set { m_ps.m_startRotation = value; } }
			public MinMaxCurve startDelay { get { return m_ps.m_startDelay; } set { m_ps.m_startDelay = value; } }
			public MinMaxCurve gravityModifier { get { return m_ps.m_gravityModifier; } set { m_ps.m_gravityModifier = value; } }
			public MinMaxGradient startColor { get { return m_ps.m_startColor; } set { m_ps.m_startColor = value; } }
			public ParticleSystemScalingMode scalingMode { get { return m_ps.scalingMode; } set { m_ps.scalingMode = value; } }
		}

		public struct EmissionModule
		{
			internal ParticleSystem m_ps;
			public bool enabled { get { return m_ps.m_emissionEnabled; } set { m_ps.m_emissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_ps.m_rate; } set { m_ps.m_rate = value; } }
			public MinMaxCurve rate { get { return m_ps.m_rate; } set { m_ps.m_rate = value; } }
			public float rateOverTimeMultiplier { get { return m_ps.m_rate.constant; } set { m_ps.m_rate.constant = value; } }
			public MinMaxCurve rateOverDistance { get { return m_ps.m_rateOverDistance; } set { m_ps.m_rateOverDistance = value; } }
			public int burstCount { get { return 0; } }
		}

		public struct LimitVelocityOverLifetimeModule
		{
			internal ParticleSystem m_ps;
			public bool enabled { get { return m_ps.m_limitVelocityEnabled; } set { m_ps.m_limitVelocityEnabled = value; } }
			public MinMaxCurve limit { get { return m_ps.m_velocityLimit; } set { m_ps.m_velocityLimit = value; } }
			public float dampen { get { return m_ps.m_velocityDampen; } set { m_ps.m_velocityDampen = value; } }
		}

		public struct ShapeModule
		{
			internal ParticleSystem m_ps;
			public bool enabled { get { return m_ps.m_shapeEnabled; } set { m_ps.m_shapeEnabled = value; } }
			public float radius { get { return m_ps.m_shapeRadius; } set { m_ps.m_shapeRadius = value; } }
			public float angle { get { return m_ps.m_shapeAngle; } set { m_ps.m_shapeAngle = value; } }
		}

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public int maxParticles = 1000;
		public ParticleSystemSimulationSpace simulationSpace;
		public ParticleSystemScalingMode scalingMode;
		public float playbackSpeed = 1f;
		public bool useAutoRandomSeed = true;
		public uint randomSeed;
		internal MinMaxCurve m_startLifetime = 5f;
		internal MinMaxCurve m_startSpeed = 5f;
		internal MinMaxCurve m_startSize = 1f;
		internal MinMaxCurve m_startRotation = 0f;
		internal MinMaxCurve m_startDelay = 0f;
		internal MinMaxCurve m_gravityModifier = 0f;
		internal MinMaxGradient m_startColor = Color.white;
		internal bool m_emissionEnabled = true;
		internal MinMaxCurve m_rate = 10f;
		internal MinMaxCurve m_rateOverDistance = 0f;
		internal bool m_limitVelocityEnabled;
		internal MinMaxCurve m_velocityLimit = 1f;
		internal float m_velocityDampen = 1f;
		internal bool m_shapeEnabled = true;
		internal float m_shapeRadius = 1f;
		internal float m_shapeAngle = 25f;
		[NonSerialized] List<Particle> m_particles = new List<Particle>();
		[NonSerialized] bool m_playing;
		[NonSerialized] bool m_paused;
		[NonSerialized] float m_playStart;

		public MainModule main { get { return new MainModule { m_ps = this }; } }
		public EmissionModule emission { get { return new EmissionModule { m_ps = this }; } }
		public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get { return new LimitVelocityOverLifetimeModule { m_ps = this }; } }
		public ShapeModule shape { get { return new ShapeModule { m_ps = this }; } }

		public bool enableEmission { get { return m_emissionEnabled; } set { m_emissionEnabled = value; } }
		public float emissionRate { get { return m_rate.constant; } set { m_rate = value; } }
		public float startLifetime { get { return m_startLifetime.constant; } set { m_startLifetime = value; } }
		public float startSpeed { get { return m_startSpeed.constant; } set { m_startSpeed = value; } }
		public float startSize { get { return m_startSize.constant; } set { m_startSize = value; } }
		public float startRotation { get { return m_startRotation.constant; } set { m_startRotation = value; } }
		public float startDelay { get { return m_startDelay.constant; } set { m_startDelay = value; } }
		public float gravityModifier { get { return m_gravityModifier.constant; } set { m_gravityModifier = value; } }
		public Color startColor { get { return m_startColor.color; } set { m_startColor = value; } }

		public bool isPlaying { get { return m_playing && !m_paused && (loop || time < duration || m_particles.Count > 0); } }
		public bool isEmitting { get { return isPlaying && m_emissionEnabled; } }
		public bool isStopped { get { return !m_playing; } }
		public bool isPaused { get { return m_paused; } }
		public int particleCount { get { return m_particles.Count; } }
		public float time { get { return m_playing ? Time.time - m_playStart : 0f; } set { m_playStart = Time.time - value; } }

		internal override void OnActivated() { if (playOnAwake) Play(false); }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_playing = true;
			m_paused = false;
			m_playStart = Time.time;
			if (withChildren) foreach (ParticleSystem child in ChildSystems()) child.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			m_playing = false;
			m_paused = false;
			if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_particles.Clear();
			if (withChildren) foreach (ParticleSystem child in ChildSystems()) child.Stop(false, stopBehavior);
		}
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			m_paused = true;
			if (withChildren) foreach (ParticleSystem child in ChildSystems()) child.Pause(false);
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			m_particles.Clear();
			if (withChildren) foreach (ParticleSystem child in ChildSystems()) child.Clear(false);
		}
		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// withChildren is ignored here. Unity also counts living child systems.
		/// </summary>
		public bool IsAlive(bool withChildren) { return isPlaying || m_particles.Count > 0; }
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		/// <summary>
		/// Only clears particles on restart. Unity advances the system by t seconds.
		/// </summary>
		public void Simulate(float t, bool withChildren, bool restart) { if (restart) m_particles.Clear(); }

		public void Emit(int count)
		{
			for (int i = 0; i < count && m_particles.Count < maxParticles; i++)
			{
				m_particles.Add(new Particle { position = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero, startLifetime = startLifetime, remainingLifetime = startLifetime, startSize = startSize, startColor = startColor });
			}
		}
		public void Emit(EmitParams emitParams, int count)
		{
			for (int i = 0; i < count && m_particles.Count < maxParticles; i++)
			{
				m_particles.Add(new Particle { position = emitParams.position, velocity = emitParams.velocity, startLifetime = emitParams.startLifetime, remainingLifetime = emitParams.startLifetime, startSize = emitParams.startSize, startColor = emitParams.startColor });
			}
		}
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			Emit(new EmitParams { position = position, velocity = velocity, startSize = size, startLifetime = lifetime, startColor = color }, 1);
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_particles.Count);
			m_particles.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			m_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) m_particles.Add(particles[i]);
		}

		IEnumerable<ParticleSystem> ChildSystems()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (ps != this) yield return ps;
			}
		}
	}
}
