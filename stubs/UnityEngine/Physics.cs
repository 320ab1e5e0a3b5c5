// Stand-in for the engine's camera and physics (Camera, Ray, Physics, colliders, Rigidbody): plain projection, axis-aligned boxes, velocity moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = Vector3.Normalize(direction);
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in EngineLoop.All<Camera>())
				{
					if (camera.enabled && camera.gameObject.tag == "MainCamera")
						return camera;
				}
				return null;
			}
		}

		// Camera-space point for a screen pixel at depth z (looking along the camera's forward axis).
		Vector3 Local(Vector3 screen, float z)
		{
			float half = (float)Math.Tan(fieldOfView * Math.PI / 360.0) / (Screen.height / 2f);
			return new Vector3((screen.x - Screen.width / 2f) * half * z, (screen.y - Screen.height / 2f) * half * z, z);
		}

		// Turns a camera-space vector by the camera's rotation.
		Vector3 World(Vector3 v)
		{
			Quaternion q = transform.rotation;
			Vector3 t = new Vector3(2 * (q.y * v.z - q.z * v.y), 2 * (q.z * v.x - q.x * v.z), 2 * (q.x * v.y - q.y * v.x));
			return v + t * q.w + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(transform.position, World(Local(position, 1)));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + World(Local(position, position.z));
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger;

		internal virtual bool Box(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;

		// World-space axis-aligned box: position + center, size scaled by localScale.
		internal override bool Box(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.localScale;
			Vector3 c = transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
			Vector3 half = new Vector3(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2, Math.Abs(size.z * s.z) / 2);
			min = c - half;
			max = c + half;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public static class Physics
	{
		static HashSet<(Rigidbody, Collider)> touching = new HashSet<(Rigidbody, Collider)>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, -1);
		}

		// Layers are not modelled: the mask is accepted and every enabled box collider can be hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (Collider collider in EngineLoop.All<Collider>())
			{
				Vector3 min, max;
				float d;
				if (collider.enabled && collider.Box(out min, out max) && Enter(ray, min, max, out d) && d <= maxDistance && d < hitInfo.distance)
					hitInfo = new RaycastHit { collider = collider, distance = d, point = ray.origin + ray.direction * d };
			}
			return hitInfo.collider != null;
		}

		// Slab test: distance along the ray to where it enters the box (0 when it starts inside).
		static bool Enter(Ray ray, Vector3 min, Vector3 max, out float distance)
		{
			float near = 0, far = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						distance = 0;
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}

		static bool Overlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax)
		{
			return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
		}

		// Each frame: bodies move by their velocity; a body newly inside a collider's box sends
		// OnTriggerEnter (either side a trigger) or OnCollisionEnter to both objects.
		internal static void Step()
		{
			HashSet<(Rigidbody, Collider)> now = new HashSet<(Rigidbody, Collider)>();
			List<Collider> colliders = new List<Collider>(EngineLoop.All<Collider>());
			foreach (Rigidbody body in new List<Rigidbody>(EngineLoop.All<Rigidbody>()))
			{
				body.transform.position = body.transform.position + body.velocity * Time.deltaTime;
				Collider own = body.GetComponent<Collider>();
				Vector3 min, max, otherMin, otherMax;
				if (own == null || !own.enabled || !own.Box(out min, out max))
					min = max = body.transform.position;
				foreach (Collider other in colliders)
				{
					if (!other.enabled || other.gameObject == body.gameObject || !other.Box(out otherMin, out otherMax) || !Overlap(min, max, otherMin, otherMax))
						continue;
					now.Add((body, other));
					if (touching.Contains((body, other)))
						continue;
					string message = other.isTrigger || (own != null && own.isTrigger) ? "OnTriggerEnter" : "OnCollisionEnter";
					other.gameObject.SendMessage(message, own, SendMessageOptions.DontRequireReceiver);
					body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
				}
			}
			touching = now;
		}
	}
}
