// Stand-in for the parts of the Unity engine (UnityEngine) that touch devices, physics and maths: only
// the members the game's scripts call, plus what a host needs to give input. Devices print what they
// are told; no body moves by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public static readonly Vector3 one = new Vector3(1, 1, 1), up = new Vector3(0, 1, 0), forward = new Vector3(0, 0, 1);

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }

		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString () { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion {
		public static readonly Quaternion identity = new Quaternion();
	}

	public static class Mathf {
		public static float Clamp (float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
	}

	public enum ForceMode { Impulse }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;

		// An impulse on a body of unit inertia; the stand-in keeps no rotation, so local axes are the world's.
		public void AddRelativeTorque (Vector3 torque, ForceMode mode) { angularVelocity += torque; }
	}

	/// <summary>
	/// A box of the given size around its object's position, for Physics.Raycast.
	/// </summary>
	public class Collider : Component {
		public Vector3 size = Vector3.one;
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public struct Ray {
		public Vector3 origin, direction;
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public static class Physics {
		/// <summary>
		/// Hits the nearest live collider whose box the ray enters within maxDistance.
		/// </summary>
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance) {
			hit = new RaycastHit();
			float nearest = maxDistance;
			foreach (var o in Engine.objects) {
				var collider = o.GetComponent<Collider>();
				float distance = collider != null && o.Live ? Enter(ray, collider) : -1;
				if (distance >= 0 && distance <= nearest) {
					nearest = distance;
					hit.transform = o.transform;
				}
			}
			return hit.transform != null;
		}

		// The distance along the ray to the box, or -1 when the ray misses it.
		static float Enter (Ray ray, Collider collider) {
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float origin = ray.origin[i], direction = ray.direction[i];
				float low = collider.transform.position[i] - collider.size[i] / 2, high = low + collider.size[i];
				if (direction == 0) {
					if (origin < low || origin > high) return -1;
					continue;
				}
				float a = (low - origin) / direction, b = (high - origin) / direction;
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			return near <= far ? near : -1;
		}
	}

	/// <summary>
	/// An orthographic camera looking along z, one world unit a screen unit.
	/// </summary>
	public class Camera : Component {
		public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }

		public Ray ScreenPointToRay (Vector3 position) {
			return new Ray { origin = transform.position + new Vector3(position.x, position.y, 0), direction = Vector3.forward };
		}
	}

	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position, deltaPosition;
	}

	/// <summary>
	/// Mouse button 0 and touches as the host sets them; presses, releases and touches last one frame.
	/// </summary>
	public static class Input {
		public static Vector3 mousePosition;
		static bool held, down, up;
		static readonly List<Touch> touches = new List<Touch>();
		static Vector2 lastTouch;

		public static int touchCount { get { return touches.Count; } }

		public static bool GetMouseButtonDown (int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && up; }
		public static Touch GetTouch (int index) { return touches[index]; }

		public static void SetMouse (float x, float y, bool pressed) {
			mousePosition = new Vector3(x, y, 0);
			down = pressed && !held;
			up = held && !pressed;
			held = pressed;
		}

		public static void AddTouch (TouchPhase phase, float x, float y) {
			var position = new Vector2(x, y);
			var delta = phase == TouchPhase.Began ? new Vector2() : new Vector2(x - lastTouch.x, y - lastTouch.y);
			touches.Add(new Touch { phase = phase, position = position, deltaPosition = delta });
			lastTouch = position;
		}

		internal static void EndFrame () {
			down = up = false;
			touches.Clear();
		}
	}

	public class Light : Component {
		public float intensity;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public float pitch = 1;

		public void Play () { Engine.Print(name + ": play"); }
		public void Stop () { Engine.Print(name + ": stop"); }
		public void PlayOneShot (AudioClip clip) { Engine.Print(name + ": one-shot " + clip.name + " at pitch " + pitch); }
	}

	public static class AudioListener {
		static float level = 1;

		public static float volume {
			get { return level; }
			set { level = value; Engine.Print("volume " + value); }
		}
	}
}
