// Stand-in for UnityEngine.Camera: settings kept, nothing rendered. Screen <-> world mapping is
// orthographic: orthographicSize world units from the camera's centre to the top of the Screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private static readonly List<Camera> cameras = new List<Camera>();

		public bool orthographic = true;
		public float orthographicSize = 5f;

		public Camera()
		{
			cameras.Add(this);
		}

		/// <summary>
		/// First enabled camera tagged MainCamera, else the first enabled camera. GameObjects carry
		/// no tags here, so the Unity default name of the tagged camera, "Main Camera", stands for the tag.
		/// </summary>
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				Camera first = null;
				foreach (Camera c in cameras)
				{
					if (!c.isActiveAndEnabled)
						continue;
					if (c.gameObject.name == "Main Camera")
						return c;
					if (first == null)
						first = c;
				}
				return first;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// World units per screen pixel.
		private float UnitsPerPixel
		{
			get { return 2f * orthographicSize / Screen.height; }
		}

		/// <summary>Screen pixels (z = distance in front of the camera) to world position.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(
				cam.x + (position.x - Screen.width * 0.5f) * k,
				cam.y + (position.y - Screen.height * 0.5f) * k,
				cam.z + position.z);
		}

		/// <summary>World position to screen pixels; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(
				(position.x - cam.x) / k + Screen.width * 0.5f,
				(position.y - cam.y) / k + Screen.height * 0.5f,
				position.z - cam.z);
		}
	}
}
