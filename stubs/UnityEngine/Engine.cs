// Not a Unity type: the stand-in engine's frame loop and the small driver the host and the tests use.
//
//   Engine.Reset()                         clears every object, coroutine, invoke, time, input and the PlayerPrefs cache
//   Engine.DataPath {get;set}              Application.persistentDataPath and the PlayerPrefs folder (default: a temp folder)
//   Engine.ResourcesPath {get;set}         folder Resources.Load reads from (null: none)
//   Engine.Platform {get;set}              what Application.platform reports (default LinuxPlayer)
//   Engine.Frame(deltaTime = 1/60)         one frame: Start, FixedUpdate steps, Update, invokes and coroutines,
//                                          LateUpdate, end-of-frame coroutines, deferred destroys
//   Engine.RunFrames(count, deltaTime)     several frames
//   Engine.Quit()                          OnApplicationQuit to every behaviour, every object destroyed, PlayerPrefs saved
//   Engine.Focus(bool) / Engine.Pause(bool) OnApplicationFocus / OnApplicationPause to every behaviour (focus(true) also on the first frame)
//   Engine.PressKey(KeyCode) / ReleaseKey  typed input for Input.GetKey/GetKeyDown/GetKeyUp/GetAxis/GetButton*
//   Engine.MapButton(name, keys)           the keys of an input-manager button (defaults: Unity's, and "Trick Left/Right/Up/Down" = arrows)
//   Engine.TypeText(string)                characters for the next frame's Input.inputString ('\b' deletes, '\n' ends)
//   Engine.PressButton(label)              an immediate-mode button (GUI/GUILayout.Button) the last OnGUI pass drew is pressed
//                                          in the next one; false if none of that label was drawn
//   Engine.Buttons                         the labels of the immediate-mode buttons the last OnGUI pass drew
//   Engine.CreatePrefab(name)              a GameObject that is an asset: no messages, not found by queries, only cloned
//                                          (its children: parent them under it before adding components)
//   Engine.AddResource(path, asset)        an asset Resources.Load(path) returns
//   Engine.FillPlaceholders(root)          null serialized references a prefab would hold get blanks: art assets (Texture, Sprite,
//                                          AudioClip, Material, Mesh, Font...), and a child object per engine/plug-in component
//                                          or Transform reference (named after the field)
//   Engine.LevelLoaded                     Action<string> called by Application.LoadLevel after the old scene is cleared
//   Engine.OpenedUrls / Engine.QuitRequested what Application.OpenURL / Application.Quit were asked
//   Engine.Exceptions                      exceptions game code threw inside messages (logged, as Unity does; the last 1000 kept here)
//
// Awake and OnEnable run at once when an object becomes active (AddComponent, Instantiate, SetActive).
// Time follows the frames run: Time.realtimeSinceStartup adds each frame's unscaled deltaTime, so runs repeat exactly.
// A frame first waits (up to Engine.NetworkWait real seconds) for the WWW requests in flight, so answers from a local server arrive on the next frame and runs repeat exactly.
// Camera.main is the first enabled camera tagged "MainCamera", as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> s_scriptableObjects = new List<ScriptableObject>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
		static string s_dataPath;
		static bool s_inEndOfFrame;

		/// Changes whenever an object or component appears, goes, or is switched on or off.
		internal static int Version;

		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// Real seconds a frame waits at most for the HTTP requests in flight, so a request to a
		/// server that answers (the stand-in on this machine) is done by the next frame.
		public const float NetworkWait = 5f;
		public static Action<string> LevelLoaded;
		public static IList<string> OpenedUrls { get { return Application.OpenedUrls; } }
		public static bool QuitRequested { get { return Application.QuitRequested; } }
		public static string ResourcesPath { get; set; }
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

		public static string DataPath
		{
			get
			{
				if (s_dataPath == null)
				{
					s_dataPath = Path.Combine(Path.GetTempPath(), "engine-data-" + Environment.ProcessId);
				}
				Directory.CreateDirectory(s_dataPath);
				return s_dataPath;
			}
			set { s_dataPath = value; PlayerPrefs.ClearCache(); }
		}

		//---------------------------------------------------------------------
		// Driver

		/// Every object goes without messages; old references to them then equal null.
		public static void Reset()
		{
			Version++;
			foreach (GameObject go in s_gameObjects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			foreach (ScriptableObject so in s_scriptableObjects) so.m_destroyed = true;
			s_gameObjects.Clear();
			s_behaviours.Clear();
			s_scriptableObjects.Clear();
			s_pendingStart.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_resources.Clear();
			Exceptions.Clear();
			LevelLoaded = null;
			s_inEndOfFrame = false;
			Time.ResetClock();
			Input.ResetState();
			PlayerPrefs.ClearCache();
			Physics2D.ResetState();
			Application.ResetState();
			Camera.ResetState();
			GUI.EndPass();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
		}

		public static void Frame(float deltaTime = 1f / 60f)
		{
			WWW.WaitForRequests(NetworkWait);
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();
			RunPendingStarts();
			if (Time.frameCount == 1) Focus(true);

			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.BeginFixedStep();
				Physics2D.Step(Time.fixedDeltaTime);
				CallAll("FixedUpdate");
				Time.EndFixedStep();
				RunPendingStarts();
			}

			CallAll("Update");
			RunInvokes();
			RunCoroutines(false);
			CallAll("LateUpdate");
			CallAll("OnGUI");
			GUI.EndPass();
			s_inEndOfFrame = true;
			RunCoroutines(true);
			s_inEndOfFrame = false;
			RunDestroyQueue();
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++) Frame(deltaTime);
		}

		/// As Unity quits: OnApplicationQuit to all, then every scene object is destroyed (OnDisable, OnDestroy),
		/// the newest first, so the managers made at the start outlive the objects that use them.
		public static void Quit()
		{
			CallAll("OnApplicationQuit", true);
			foreach (ScriptableObject so in s_scriptableObjects.ToArray()) SendMessageTo(so, "OnApplicationQuit");
			List<GameObject> roots = new List<GameObject>(SceneObjects()).FindAll(go => go.transform.m_parent == null);
			roots.Reverse();
			foreach (GameObject go in roots) DestroyGameObject(go);
			PlayerPrefs.Save();
		}

		public static void Focus(bool focus)
		{
			Application.isFocused = focus;
			CallAll("OnApplicationFocus", true, focus);
		}
		public static void Pause(bool pause) { CallAll("OnApplicationPause", true, pause); }

		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void ReleaseKey(KeyCode key) { Input.Release(key); }
		public static void MapButton(string buttonName, params KeyCode[] keys) { Input.MapButton(buttonName, keys); }
		public static void TypeText(string text) { Input.Type(text); }
		public static bool PressButton(string label) { return GUI.Press(label); }
		public static IList<string> Buttons { get { return GUI.Buttons; } }

		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name, false);
			go.m_isAsset = true;
			return go;
		}

		public static void AddResource(string path, Object asset) { s_resources[path] = asset; }
		public static void FillPlaceholders(GameObject root)
		{
			foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				foreach (FieldInfo f in Cloner.SerializedFields(mb.GetType()))
				{
					object value = f.GetValue(mb);
					if (value != null && (!(value is Object) || Object.IsAlive((Object)value))) continue;
					Type t = f.FieldType;
					Object blank = Resources.Placeholder(t, f.Name);
					if (blank == null && (t == typeof(Transform) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(Object).Assembly)))
					{
						GameObject child = new GameObject(f.Name);
						child.transform.SetParent(mb.transform, false);
						blank = t == typeof(Transform) ? (Object)child.transform : child.AddComponent(t);
					}
					if (blank != null) f.SetValue(mb, blank);
				}
			}
			foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>(true))
				if (renderer.sharedMaterial == null) renderer.sharedMaterial = (Material)Resources.Placeholder(typeof(Material), renderer.name);
		}

		internal static Object GetResource(string path)
		{
			Object o;
			return s_resources.TryGetValue(path, out o) ? o : null;
		}

		//---------------------------------------------------------------------
		// Registry

		internal static void RegisterHierarchy(GameObject go)
		{
			Version++;
			if (go.m_registered || go.m_destroyed) return;
			go.m_registered = true;
			s_gameObjects.Add(go);
			foreach (Component c in go.m_components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) s_behaviours.Add(mb);
			}
			foreach (Transform child in go.transform.m_children) RegisterHierarchy(child.gameObject);
		}

		internal static void ComponentAdded(Component c)
		{
			Version++;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				RefreshComponent(c);
				return;
			}
			s_behaviours.Add(mb);
			RefreshBehaviour(mb);
		}

		static void RefreshComponent(Component c)
		{
			GameObject go = c.m_gameObject;
			bool active = !c.m_destroyed && go.activeInHierarchy && !go.IsAsset;
			bool was = c.m_wasActive;
			c.m_wasActive = active;
			if (active && !was) c.OnActivated();
		}

		internal static void RegisterScriptableObject(ScriptableObject so) { s_scriptableObjects.Add(so); }
		internal static void UnregisterScriptableObject(ScriptableObject so) { s_scriptableObjects.Remove(so); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (!go.m_destroyed && !go.IsAsset) yield return go;
			}
		}

		internal static int RootIndex(Transform t)
		{
			int i = 0;
			foreach (GameObject go in SceneObjects())
			{
				if (go.transform.m_parent != null) continue;
				if (go.transform == t) return i;
				i++;
			}
			return 0;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> list = new List<Object>();
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
			{
				foreach (ScriptableObject so in s_scriptableObjects)
				{
					if (type.IsAssignableFrom(so.GetType())) list.Add(so);
				}
			}
			foreach (GameObject go in SceneObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed && type.IsAssignableFrom(c.GetType())) list.Add(c);
				}
			}
			return list;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null) return null;
			bool rootOnly = name.StartsWith("/", StringComparison.Ordinal);
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in SceneObjects())
			{
				if (go.name != first) continue;
				if (rootOnly && go.transform.m_parent != null) continue;
				GameObject result = go;
				if (slash >= 0)
				{
					Transform t = go.transform.Find(path.Substring(slash + 1));
					if (t == null) continue;
					result = t.gameObject;
				}
				if (result.activeInHierarchy) return result;
			}
			return null;
		}

		//---------------------------------------------------------------------
		// Lifecycle

		/// Runs Awake/OnEnable/OnDisable on the hierarchy's behaviours as its active state asks.
		internal static void UpdateActivation(GameObject go)
		{
			Version++;
			if (!go.m_registered || go.m_destroyed) return;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) RefreshBehaviour(mb);
				else RefreshComponent(c);
			}
			foreach (Transform child in go.transform.m_children.ToArray()) UpdateActivation(child.gameObject);
		}

		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			Version++;
			GameObject go = mb.m_gameObject;
			if (mb.m_destroyed || go == null || !go.m_registered) return;
			bool active = go.activeInHierarchy && !go.IsAsset;
			if (active && !mb.m_awoken)
			{
				mb.m_awoken = true;
				SendMessageTo(mb, "Awake");
				if (mb.m_destroyed) return;
				active = go.activeInHierarchy && !go.IsAsset;
			}
			bool should = active && mb.m_enabled;
			if (should && !mb.m_onEnabled)
			{
				mb.m_onEnabled = true;
				if (!mb.m_started && !mb.m_startQueued)
				{
					mb.m_startQueued = true;
					s_pendingStart.Add(mb);
				}
				SendMessageTo(mb, "OnEnable");
			}
			else if (!should && mb.m_onEnabled)
			{
				mb.m_onEnabled = false;
				SendMessageTo(mb, "OnDisable");
			}
			if (!active) StopAllCoroutines(mb);
		}

		static void RunPendingStarts()
		{
			for (int guard = 0; guard < 100 && s_pendingStart.Count > 0; guard++)
			{
				MonoBehaviour[] batch = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_startQueued = false;
					if (mb.m_destroyed || mb.m_started) continue;
					if (!mb.isActiveAndEnabled)
					{
						continue;
					}
					mb.m_started = true;
					object result = InvokeMethod(mb, "Start", null, false);
					IEnumerator routine = result as IEnumerator;
					if (routine != null) StartCoroutine(mb, routine, "Start");
				}
			}
		}

		static void CallAll(string message, bool evenIfDisabled = false, object arg = null)
		{
			bool hasArg = arg != null;
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed) continue;
				if (!mb.m_onEnabled && !(evenIfDisabled && mb.m_awoken)) continue;
				if (!evenIfDisabled && !mb.m_started) continue;
				if (hasArg) InvokeMethod(mb, message, arg, true);
				else InvokeMethod(mb, message, null, false);
			}
		}

		//---------------------------------------------------------------------
		// Reflection messages

		static MethodInfo[] FindMethods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] result;
			if (s_methods.TryGetValue(key, out result)) return result;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					bool overridden = false;
					foreach (MethodInfo seen in list)
					{
						if (seen.GetParameters().Length == m.GetParameters().Length && seen.GetBaseDefinition() == m.GetBaseDefinition()) overridden = true;
					}
					if (!overridden) list.Add(m);
				}
			}
			result = list.ToArray();
			s_methods[key] = result;
			return result;
		}

		/// Calls the named method (private ones too) with no argument or with the value; logs what it throws.
		/// Returns the method's result, or null when the object has no such method.
		internal static object InvokeMethod(object target, string name, object value, bool hasValue)
		{
			MethodInfo[] methods = FindMethods(target.GetType(), name);
			MethodInfo chosen = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { chosen = m; break; }
				if (ps.Length == 0 && chosen == null) chosen = m;
			}
			if (chosen == null)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && !hasValue && ps[0].IsOptional) { chosen = m; break; }
				}
				if (chosen == null) return null;
			}
			object[] args = chosen.GetParameters().Length == 0 ? null : new object[] { hasValue ? value : Type.Missing };
			try
			{
				return chosen.Invoke(target, args) ?? s_noResult;
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e);
				return s_noResult;
			}
		}

		static readonly object s_noResult = new object();

		/// True when the target has the method.
		internal static bool SendMessageTo(object target, string name, object value = null, bool hasValue = false)
		{
			return InvokeMethod(target, name, value, hasValue) != null;
		}

		internal static void ReportException(Exception e)
		{
			if (Exceptions.Count >= 1000) Exceptions.RemoveAt(0);
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		//---------------------------------------------------------------------
		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			s_coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.m_done) return;
			bool moved;
			try
			{
				moved = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				ReportException(e);
				moved = false;
			}
			if (c.m_done) return;
			if (!moved)
			{
				Finish(c);
				return;
			}
			object y = c.m_routine.Current;
			c.m_wait = y;
			c.m_resumeFrame = Time.frameCount + 1;
			c.m_resumeTime = 0f;
			c.m_child = null;
			c.m_endOfFrame = false;
			if (y is WaitForSeconds) c.m_resumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			else if (y is WaitForEndOfFrame)
			{
				c.m_endOfFrame = true;
				c.m_resumeFrame = s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
			}
			else if (y is Coroutine)
			{
				Coroutine child = (Coroutine)y;
				if (!child.m_done)
				{
					c.m_child = child;
					child.m_waiters.Add(c);
				}
			}
			else if (y is IEnumerator)
			{
				Coroutine child = new Coroutine(c.m_owner, (IEnumerator)y, null);
				c.m_child = child;
				child.m_waiters.Add(c);
				s_coroutines.Add(child);
				Step(child);
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_done = true;
			s_coroutines.Remove(c);
			foreach (Coroutine w in c.m_waiters.ToArray())
			{
				if (!w.m_done && w.m_child == c)
				{
					w.m_child = null;
					Step(w);
				}
			}
			c.m_waiters.Clear();
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				MonoBehaviour owner = c.m_owner;
				if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
				{
					Stop(c);
					continue;
				}
				if (c.m_endOfFrame != endOfFrame) continue;
				if (c.m_child != null) continue;
				if (Time.frameCount < c.m_resumeFrame) continue;
				if (c.m_resumeTime > 0f && Time.time < c.m_resumeTime) continue;
				AsyncOperation op = c.m_wait as AsyncOperation;
				if (op != null && !op.isDone) continue;
				Step(c);
			}
		}

		static void Stop(Coroutine c)
		{
			c.m_done = true;
			s_coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_owner != owner) continue;
				if ((routine != null && c.m_routine == routine) || (coroutine != null && c == coroutine) || (methodName != null && c.m_methodName == methodName)) Stop(c);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_owner == owner) Stop(c);
			}
		}

		//---------------------------------------------------------------------
		// Invokes

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(e => e.owner == owner && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_invokes.Exists(e => e.owner == owner && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e)) continue;
				if (e.owner.m_destroyed) { s_invokes.Remove(e); continue; }
				if (Time.time < e.time) continue;
				if (e.repeat > 0f) e.time += e.repeat;
				else s_invokes.Remove(e);
				if (InvokeMethod(e.owner, e.method, null, false) == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				}
			}
		}

		//---------------------------------------------------------------------
		// Destruction

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (delay <= 0f && obj.m_destroyQueued) return;
			obj.m_destroyQueued = true;
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroyQueue()
		{
			foreach (KeyValuePair<Object, float> pair in s_destroyQueue.ToArray())
			{
				if (pair.Value > Time.time) continue;
				s_destroyQueue.Remove(pair);
				if (Object.IsAlive(pair.Key)) pair.Key.DestroyNow();
			}
		}

		internal static void DestroyGameObject(GameObject go)
		{
			Version++;
			if (go.m_destroyed) return;
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_onEnabled && !mb.m_destroyed)
					{
						mb.m_onEnabled = false;
						SendMessageTo(mb, "OnDisable");
					}
				}
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_awoken && !mb.m_destroyed)
					{
						SendMessageTo(mb, "OnDestroy");
					}
				}
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_components)
				{
					c.m_destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) ForgetBehaviour(mb);
				}
				g.m_destroyed = true;
				s_gameObjects.Remove(g);
			}
			if (go.transform.m_parent != null) go.transform.SetParentInternal(null);
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_children.ToArray()) Collect(child.gameObject, list);
		}

		internal static void DestroyComponent(Component c)
		{
			Version++;
			if (c.m_destroyed) return;
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_onEnabled)
				{
					mb.m_onEnabled = false;
					SendMessageTo(mb, "OnDisable");
				}
				if (mb.m_awoken) SendMessageTo(mb, "OnDestroy");
				ForgetBehaviour(mb);
			}
			c.m_destroyed = true;
			if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
		}

		static void ForgetBehaviour(MonoBehaviour mb)
		{
			s_behaviours.Remove(mb);
			StopAllCoroutines(mb);
			CancelInvoke(mb, null);
		}

		/// Application.LoadLevel: every scene object not kept by DontDestroyOnLoad goes; the host builds the new one.
		internal static void LoadLevel(string name)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (go.transform.m_parent == null && !go.m_dontDestroyOnLoad) DestroyGameObject(go);
			}
			if (LevelLoaded != null) LevelLoaded(name);
			CallAll("OnLevelWasLoaded", true, Application.loadedLevel);
		}
	}
}
