// Stand-in for the Unity engine (UnityEngine): plain physics, camera, rendering and audio, with no pixels or sound.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	// every collider is a box: its bounds come from the transform's position and scale
	public class Collider : Component {
		public bool isTrigger;
		internal List<Collider> touching = new List<Collider>();

		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override Component Copy() {
			Collider copy = (Collider)base.Copy();
			copy.touching = new List<Collider>();
			return copy;
		}
	}

	public struct ContactPoint {
		public Vector3 normal;
	}

	public class Collision {
		public ContactPoint[] contacts;
	}

	public struct RaycastHit {
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
		internal float distance;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float drag;
		public float angularDrag = 0.05f;

		public void AddForce(Vector3 force) {
			velocity += force * Time.fixedDeltaTime;
		}

		/// <summary>
		/// The stub ignores upwardsModifier, whereas Unity uses it to lift the apparent explosion
		/// point.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
			Vector3 away = transform.position - explosionPosition;
			float falloff = 1 - away.magnitude / explosionRadius;
			if (falloff > 0) {
				AddForce(away.normalized * explosionForce * falloff);
			}
		}
	}

	public static class LayerMask {
		static List<string> names = new List<string> { "Default" };

		/// <summary>
		/// Unity returns -1 for a name that is not a defined layer. This stub instead adds any
		/// unknown name as a new layer and returns its index, so every name gives a valid layer.
		/// </summary>
		public static int NameToLayer(string layerName) {
			if (!names.Contains(layerName)) {
				names.Add(layerName);
			}
			return names.IndexOf(layerName);
		}
	}

	public static class Physics {
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = new RaycastHit();
			foreach (RaycastHit hit in hits) {
				if (hitInfo.collider == null || hit.distance < hitInfo.distance) {
					hitInfo = hit;
				}
			}
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				RaycastHit hit;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && Intersect(ray, c.bounds, out hit) && hit.distance <= maxDistance) {
					hit.collider = c;
					hits.Add(hit);
				}
			}
			return hits.ToArray();
		}

		// slab test of a ray against a box
		static bool Intersect(Ray ray, Bounds b, out RaycastHit hit) {
			hit = new RaycastHit();
			float near = 0, far = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin[i], d = ray.direction[i], min = b.min[i], max = b.max[i];
				if (Math.Abs(d) < 1e-8f) {
					if (o < min || o > max) {
						return false;
					}
					continue;
				}
				float t1 = (min - o) / d, t2 = (max - o) / d;
				if (t1 > t2) {
					float swap = t1; t1 = t2; t2 = swap;
				}
				if (t1 > near) {
					near = t1;
					axis = i;
				}
				far = Math.Min(far, t2);
				if (near > far) {
					return false;
				}
			}
			hit.distance = near;
			hit.point = ray.origin + ray.direction * near;
			float[] n = new float[3];
			if (axis >= 0) {
				n[axis] = ray.direction[axis] > 0 ? -1 : 1;
			}
			hit.normal = new Vector3(n[0], n[1], n[2]);
			return true;
		}

		// one fixed step: rigidbodies move by their velocity, slowed by drag; overlaps give collision and trigger messages
		internal static void Step() {
			float dt = Time.fixedDeltaTime;
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>()) {
				// Unlike Unity, this step applies no gravity and never pushes overlapping bodies
				// apart. It sends only OnTriggerEnter and OnCollisionStay, and only to the
				// rigidbody's own object, never OnTriggerExit, OnTriggerStay or OnCollisionEnter.
				r.velocity = r.velocity * Mathf.Clamp01(1 - r.drag * dt);
				r.transform.position += r.velocity * dt;
				Collider own = r.collider;
				if (own == null) {
					continue;
				}
				List<Collider> touching = new List<Collider>();
				foreach (Collider other in colliders) {
					if (other.gameObject == r.gameObject || !Overlap(own.bounds, other.bounds)) {
						continue;
					}
					if (own.isTrigger || other.isTrigger) {
						touching.Add(other);
						if (!own.touching.Contains(other)) {
							Engine.SendMessage(r.gameObject, "OnTriggerEnter", false, other);
						}
					} else {
						Collision coll = new Collision { contacts = new[] { new ContactPoint { normal = Normal(own.bounds, other.bounds) } } };
						Engine.SendMessage(r.gameObject, "OnCollisionStay", false, coll);
					}
				}
				own.touching = touching;
			}
		}

		static bool Overlap(Bounds a, Bounds b) {
			for (int i = 0; i < 3; i++) {
				if (a.max[i] < b.min[i] || b.max[i] < a.min[i]) {
					return false;
				}
			}
			return true;
		}

		// out of the other box, along the axis of least penetration
		static Vector3 Normal(Bounds own, Bounds other) {
			int axis = 0;
			float least = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float depth = Math.Min(own.max[i], other.max[i]) - Math.Max(own.min[i], other.min[i]);
				if (depth < least) {
					least = depth;
					axis = i;
				}
			}
			float[] n = new float[3];
			n[axis] = own.center[axis] >= other.center[axis] ? 1 : -1;
			return new Vector3(n[0], n[1], n[2]);
		}
	}

	public class Camera : Behaviour {
		// perspective, 60 degrees of vertical field of view
		public Ray ScreenPointToRay(Vector3 position) {
			float tan = (float)Math.Tan(30 * Mathf.Deg2Rad);
			float x = (2 * position.x / Screen.width - 1) * tan * Screen.width / Screen.height;
			float y = (2 * position.y / Screen.height - 1) * tan;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}
	}

	public class Material {
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();

		internal Material Copy() {
			Material copy = new Material();
			copy.colors = new Dictionary<string, Color>(colors);
			return copy;
		}

		public Color GetColor(string propertyName) {
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color) {
			colors[propertyName] = color;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();

		internal override Component Copy() {
			Renderer copy = (Renderer)base.Copy();
			copy.material = material.Copy();
			return copy;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh {
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		internal Vector3[] normals;
		internal Bounds bounds;

		public void RecalculateNormals() {
			normals = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3) {
				Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
				Vector3 n = Vector3.Cross(b - a, c - a);
				for (int k = 0; k < 3; k++) {
					normals[triangles[i + k]] += n;
				}
			}
			for (int i = 0; i < normals.Length; i++) {
				normals[i] = normals[i].normalized;
			}
		}

		public void RecalculateBounds() {
			Vector3 min = vertices.Length > 0 ? vertices[0] : Vector3.zero, max = min;
			foreach (Vector3 v in vertices) {
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}

	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
	}

	public class Texture2D : Object { }

	public class Font : Object {
		public Font(string name) { this.name = name; }
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
		public float emissionRate = 10;
		internal int emitted;

		public void Emit(int count) {
			emitted += count;
		}
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	// a blank placeholder for a sound: a name and a length
	public class AudioClip : Object {
		public float length { get; private set; }

		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	public class AudioListener : Behaviour { }

	public static class AudioSettings {
		/// <summary>
		/// Here dspTime is simply Time.time, whereas Unity takes it from the audio system's own
		/// clock.
		/// </summary>
		public static double dspTime { get { return Time.time; } }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		/// <summary>
		/// This stub never reads playOnAwake, so a source plays only after Play or PlayScheduled.
		/// Unity instead starts such a source by itself when it is enabled.
		/// </summary>
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		double startTime = -1;

		public void Play() { startTime = Time.time; }
		public void Stop() { startTime = -1; }
		public void PlayScheduled(double time) { startTime = time; }

		// a source that does not loop stops after its clip's length
		public bool isPlaying {
			get { return startTime >= 0 && clip != null && Time.time >= startTime && (loop || Time.time < startTime + clip.length); }
		}
	}

	public struct Keyframe {
		public float time, value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve {
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float time) {
			if (keys.Length == 0) {
				return 0;
			}
			if (time <= keys[0].time) {
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++) {
				if (time <= keys[i].time) {
					Keyframe a = keys[i - 1], b = keys[i];
					// Keys are joined by straight lines here. Unity's curves interpolate with the
					// keys' tangents, so values between keys can differ.
					return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
