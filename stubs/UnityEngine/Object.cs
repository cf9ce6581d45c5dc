// Stands in for UnityEngine.Object, ScriptableObject, HideFlags and the Object.Instantiate cloning of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_nextInstanceId = 1;

		[NonSerialized] internal int m_instanceId;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal bool m_destroyQueued;
		[NonSerialized] string m_name = "";

		public Object()
		{
			m_instanceId = s_nextInstanceId++;
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_instanceId; }

		public override int GetHashCode() { return m_instanceId; }
		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return CompareBaseObjects(this, o);
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = !IsAlive(a), bNull = !IsAlive(b);
			if (aNull && bNull) return true;
			if (aNull || bNull) return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		//---------------------------------------------------------------------
		// Destruction

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so an asset is destroyed like any scene object;
		/// Unity refuses to destroy an asset unless this is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!IsAlive(obj)) return;
			obj.DestroyNow();
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		/// Runs the object's teardown and marks it destroyed.
		internal virtual void DestroyNow() { m_destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		//---------------------------------------------------------------------
		// Queries

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type, false)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type, false).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> list = Engine.FindObjects(typeof(T), false);
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++) result[i] = (T)list[i];
			return result;
		}
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindObjects(type, true).ToArray(); }

		//---------------------------------------------------------------------
		// Instantiate

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true, position, rotation); }

		/// Copy of a non-scene object (an asset); Texture2D and the like deepen it.
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_instanceId = s_nextInstanceId++;
			copy.m_destroyed = false;
			copy.m_destroyQueued = false;
			Cloner.CopySerializedFieldsOfAsset(this, copy);
			return copy;
		}
	}

	//---------------------------------------------------------------------
	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.RegisterScriptableObject(so);
			Engine.SendMessageTo(so, "Awake");
			Engine.SendMessageTo(so, "OnEnable");
			return so;
		}
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className);
				if (t != null) return CreateInstance(t);
			}
			return null;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			Engine.SendMessageTo(this, "OnDisable");
			Engine.SendMessageTo(this, "OnDestroy");
			base.DestroyNow();
			Engine.UnregisterScriptableObject(this);
		}
	}

	//---------------------------------------------------------------------
	/// Copies a hierarchy the way Unity's serializer does: public or [SerializeField] fields of
	/// serializable types; references into the copied hierarchy point at the copies.
	internal static class Cloner
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!Object.IsAlive(original)) throw new MissingReferenceException("The object of type '" + original.GetType().Name + "' has been destroyed but you are still trying to access it.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			if (go == null) go = comp.gameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyHierarchy(go, map);
			clone.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
				}
			}

			Transform t = clone.transform;
			if (position.HasValue)
			{
				if (parent != null) t.SetParentInternal(parent);
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent != null)
			{
				if (worldSpace)
				{
					Vector3 p = go.transform.position;
					Quaternion r = go.transform.rotation;
					t.SetParentInternal(parent);
					t.position = p;
					t.rotation = r;
				}
				else
				{
					t.SetParentInternal(parent);
				}
			}

			Engine.RegisterHierarchy(clone);
			Engine.UpdateActivation(clone);
			return comp != null ? map[comp] : clone;
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.m_activeSelf = source.m_activeSelf;
			copy.m_tag = source.m_tag;
			copy.m_layer = source.m_layer;
			map[source] = copy;
			Transform st = source.transform, ct = copy.transform;
			ct.m_localPosition = st.m_localPosition;
			ct.m_localRotation = st.m_localRotation;
			ct.m_localScale = st.m_localScale;
			map[st] = ct;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || !Object.IsAlive(c)) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour) ((Behaviour)cc).m_enabled = ((Behaviour)c).m_enabled;
				copy.AttachComponent(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.m_children.ToArray())
			{
				if (!Object.IsAlive(child)) continue;
				GameObject childCopy = CopyHierarchy(child.gameObject, map);
				childCopy.transform.SetParentInternal(ct);
			}
			return copy;
		}

		internal static void CopySerializedFieldsOfAsset(Object source, Object copy)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			map[source] = copy;
			CopyFields(source, copy, source.GetType(), map, 0);
		}

		static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal) && !typeof(MonoBehaviour).IsAssignableFrom(t); }

		/// The fields Unity's serializer would write for the type (engine types: all their state).
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (s_fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (engine)
					{
						list.Add(f);
						continue;
					}
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializableType(f.FieldType)) continue;
					list.Add(f);
				}
			}
			result = list.ToArray();
			s_fields[type] = result;
			return result;
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType()) && !IsList(t.GetElementType());
			if (IsList(t)) { Type e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && IsSerializableType(e); }
			if (IsEngineType(t) && t.IsValueType) return true;
			if (t == typeof(AnimationCurve) || t == typeof(Gradient) || t == typeof(RectOffset)) return true;
			if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
			return false;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth + 1));
			}
		}

		static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			// A null array, list or serializable class stays null in the copy here; Unity's
			// serializer does not keep null for these and gives the clone an empty one.
			if (value == null) return null;
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return value;
			if (depth > MaxDepth) return IsEngineOwned(t) ? value : null;
			if (t.IsArray)
			{
				Array src = (Array)value;
				Type e = t.GetElementType();
				if (e.IsPrimitive || e.IsEnum || e == typeof(string)) return src.Clone();
				Array dst = Array.CreateInstance(e, src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), e, map, depth + 1), i);
				return dst;
			}
			if (IsList(t))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(t);
				Type e = t.GetGenericArguments()[0];
				foreach (object item in src) dst.Add(CopyValue(item, e, map, depth + 1));
				return dst;
			}
			if (IsEngineOwned(t))
			{
				// engine value types are plain data; engine reference holders (AnimationCurve...) are shared like assets
				if (t.IsValueType) return value;
				if (t == typeof(AnimationCurve)) return new AnimationCurve((Keyframe[])((AnimationCurve)value).keys.Clone());
				// Gradient and RectOffset values end up shared by the original and the copy here,
				// while Unity's serializer gives the copy its own instance.
				return value;
			}
			if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal))
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Activator.CreateInstance(t, value);
				return value;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
			{
				object copy;
				try { copy = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
				CopyFields(value, copy, t, map, depth);
				return copy;
			}
			return value;
		}

		static bool IsEngineOwned(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal); }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
