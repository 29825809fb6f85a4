// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and Unity's "fake null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// a destroyed object equals null, as in Unity
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return this == o as Object; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) {
			return Engine.Instantiate(original, null, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Instantiate(original, position, rotation);
		}

		public static void Destroy(Object obj) {
			if (obj != null) {
				Engine.destroyQueue.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj) {
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// FindObjectsOfType only looks at the components of active scene objects. Asking for
		/// GameObject or any other non-component type therefore always gives an empty array in this
		/// stub, whereas Unity also finds such objects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (go.activeInHierarchy) {
					foreach (Component c in go.components) {
						if (c is T) {
							found.Add((T)(Object)c);
						}
					}
				}
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true, keepOnLoad, asset;
		public int layer;
		public Transform transform { get; internal set; }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			activeSelf = value;
			if (!was && activeInHierarchy) {
				Engine.Wake(this);
			}
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour && Engine.Live(this)) {
				Engine.Awake((MonoBehaviour)(Component)c);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					return (T)c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component {
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found) where T : Component {
			if (!go.activeInHierarchy && !go.asset) {
				return;
			}
			foreach (Component c in go.components) {
				if (c is T && !c.destroyed) {
					found.Add((T)c);
				}
			}
			foreach (Transform child in go.transform.children) {
				Collect(child.gameObject, found);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }

		// a copy for Instantiate: built-in components keep their settings
		internal virtual Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		internal override Component Copy() {
			MonoBehaviour copy = (MonoBehaviour)Activator.CreateInstance(GetType());
			copy.enabled = enabled;
			return copy;
		}
	}

	public class Transform : Component {
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.EulerAngles(); } set { localRot = Quaternion.Euler(value.x, value.y, value.z); } }

		internal Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		internal Vector3 lossyScale {
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				SetParent(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScl = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		internal void SetParent(Transform value) {
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if (value != null) {
				value.children.Add(this);
			}
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix {
			get {
				Matrix4x4 local = Matrix4x4.InverseTRS(localPos, localRot, localScl);
				return parentTransform == null ? local : local * parentTransform.worldToLocalMatrix;
			}
		}

		internal Vector3 TransformPoint(Vector3 p) {
			Vector3 l = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? l : parentTransform.TransformPoint(l);
		}

		internal Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 l = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			Vector3 d = Quaternion.Inverse(localRot) * (l - localPos);
			return new Vector3(d.x / localScl.x, d.y / localScl.y, d.z / localScl.z);
		}

		public void LookAt(Transform target, Vector3 worldUp) {
			rotation = Quaternion.LookRotation(target.position - position, worldUp);
		}

		public void Rotate(Vector3 axis, float angle) {
			localRot = localRot * Quaternion.AngleAxis(angle, axis);
		}

		/// <summary>
		/// Only direct children are searched, and only by exact name. A path with slashes, which
		/// Unity follows down the hierarchy, finds nothing in this stub.
		/// </summary>
		public Transform Find(string name) {
			foreach (Transform child in children) {
				if (child.name == name) {
					return child;
				}
			}
			return null;
		}

		internal override Component Copy() {
			Transform copy = (Transform)MemberwiseClone();
			copy.parentTransform = null;
			copy.children = new List<Transform>();
			return copy;
		}
	}

	// the engine's inner workings: object lists, messages, Awake, Destroy and Instantiate
	static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static bool building;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static bool Live(GameObject go) {
			return !building && !go.asset && go.activeInHierarchy;
		}

		static MethodInfo Find(Type type, string message) {
			string key = type.FullName + "." + message;
			MethodInfo found;
			if (!methods.TryGetValue(key, out found)) {
				for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name == message && found == null) {
							found = m;
						}
					}
				}
				methods[key] = found;
			}
			return found;
		}

		internal static void Call(MonoBehaviour b, string message, params object[] args) {
			MethodInfo m = Find(b.GetType(), message);
			if (m == null) {
				return;
			}
			try {
				m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}

		// sends a message to the behaviours of every active scene object; frame messages skip disabled ones
		internal static void Broadcast(string message, bool onlyEnabled, params object[] args) {
			foreach (GameObject go in objects.ToArray()) {
				SendMessage(go, message, onlyEnabled, args);
			}
		}

		internal static void SendMessage(GameObject go, string message, bool onlyEnabled, params object[] args) {
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken && !b.destroyed && go.activeInHierarchy && (b.enabled || !onlyEnabled)) {
					// Start runs once, before the first Update
					if (onlyEnabled && !b.started) {
						b.started = true;
						Call(b, "Start");
					}
					if (message != "Start") {
						Call(b, message, args);
					}
				}
			}
		}

		internal static void Awake(MonoBehaviour b) {
			b.awoken = true;
			Call(b, "Awake");
		}

		// Awake for every behaviour of an active object and its children not yet awoken
		internal static void Wake(GameObject go, bool children = true) {
			if (!Live(go)) {
				return;
			}
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.awoken && !go.destroyed) {
					Awake(b);
				}
			}
			if (children) {
				foreach (Transform child in go.transform.children.ToArray()) {
					Wake(child.gameObject);
				}
			}
		}

		internal static void DestroyNow(Object obj) {
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = obj as Component;
				if (c != null) {
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
				return;
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				DestroyNow(child.gameObject);
			}
			go.transform.SetParent(null);
			foreach (Component c in go.components) {
				c.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		internal static void FlushDestroyed() {
			while (destroyQueue.Count > 0) {
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is MonoBehaviour) {
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			if (position.HasValue) {
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			Wake(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map) {
			// Every copy keeps its source's name unchanged, whereas Unity appends "(Clone)" to the
			// name of the instantiated root.
			GameObject copy = new GameObject(source.name);
			copy.components.Clear();
			copy.layer = source.layer;
			copy.activeSelf = source.activeSelf;
			map[source] = copy;
			foreach (Component c in source.components) {
				Component cc = c.Copy();
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			copy.transform = (Transform)copy.components[0];
			foreach (Transform child in source.transform.children) {
				CopyTree(child.gameObject, map).transform.SetParent(copy.transform);
			}
			return copy;
		}

		// public fields of scripts are copied; references into the copied hierarchy point at the copies
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			// Only public fields are copied, so a private field marked for serialization keeps its
			// default in the copy, unlike Unity. Arrays are not generic types, so they skip the
			// list branch and stay shared by reference with the original, while Unity gives the
			// copy its own array.
			foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.DeclaringType.Assembly == typeof(Object).Assembly) {
					continue;
				}
				object value = f.GetValue(from);
				if (value is Object && map.ContainsKey((Object)value)) {
					value = map[(Object)value];
				} else if (value is IList && value.GetType().IsGenericType) {
					IList list = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in (IList)value) {
						list.Add(item is Object && map.ContainsKey((Object)item) ? map[(Object)item] : item);
					}
					value = list;
				}
				f.SetValue(to, value);
			}
		}
	}
}
