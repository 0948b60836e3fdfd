// Stand-in for the Unity engine (UnityEngine.Camera): view settings and a plain perspective projection; draws nothing.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;

		// Unity 4's old name for fieldOfView.
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }

		// The first enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera tFirst = null;
				foreach (Camera tCam in Runtime.FindAll<Camera>())
				{
					if (!tCam.enabled)
						continue;
					if (tCam.gameObject.CompareTag("MainCamera"))
						return tCam;
					if (tFirst == null)
						tFirst = tCam;
				}
				return tFirst;
			}
		}

		// The camera's viewport in pixels: x, y, width, height.
		private void PixelRect(out float x, out float y, out float w, out float h)
		{
			x = rect.x * Screen.width;
			y = rect.y * Screen.height;
			w = Math.Max(rect.width * Screen.width, 1f);
			h = Math.Max(rect.height * Screen.height, 1f);
		}

		// Half extents of the view at distance 1 (perspective) or in world units (orthographic).
		private void HalfView(float w, float h, out float halfX, out float halfY)
		{
			halfY = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfX = halfY * w / h;
		}

		// A ray from the near plane through the screen point (pixels, origin bottom left); the screen centre looks along forward.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float x, y, w, h, halfX, halfY;
			PixelRect(out x, out y, out w, out h);
			HalfView(w, h, out halfX, out halfY);
			float tNx = (position.x - x) / w * 2f - 1f;
			float tNy = (position.y - y) / h * 2f - 1f;
			Transform t = transform;
			Vector3 tSide = t.right * (tNx * halfX) + t.up * (tNy * halfY);
			if (orthographic)
				return new Ray(t.position + tSide + t.forward * nearClipPlane, t.forward);
			Vector3 tDir = t.forward + tSide;
			return new Ray(t.position + tDir * nearClipPlane, tDir);
		}

		// The inverse of ScreenPointToRay: pixels, with z the distance in front of the camera along forward.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float x, y, w, h, halfX, halfY;
			PixelRect(out x, out y, out w, out h);
			HalfView(w, h, out halfX, out halfY);
			Transform t = transform;
			Vector3 tRel = position - t.position;
			float tDepth = Vector3.Dot(tRel, t.forward);
			float tScale = orthographic ? 1f : (Math.Abs(tDepth) < 1e-6f ? 1e-6f : tDepth);
			float tNx = Vector3.Dot(tRel, t.right) / (tScale * halfX);
			float tNy = Vector3.Dot(tRel, t.up) / (tScale * halfY);
			return new Vector3(x + (tNx + 1f) * 0.5f * w, y + (tNy + 1f) * 0.5f * h, tDepth);
		}
	}
}
