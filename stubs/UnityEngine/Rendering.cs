// Plain stand-in for Unity's cameras, renderers and render assets, not the real thing: nothing is rendered.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox, Nothing }

	// An orthographic camera: the screen shows 2 * orthographicSize world units high around transform.position,
	// with Screen.width / Screen.height aspect. Rotation and the viewport rect are ignored by the mapping.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags;
		public float depth;
		public Rect rect = new Rect(0, 0, 1, 1);

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		// Screen pixels (origin bottom left) to world; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth,
				c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(((w.x - c.x) / HalfWidth + 1) / 2 * Screen.width,
				((w.y - c.y) / orthographicSize + 1) / 2 * Screen.height, w.z - c.z);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = new Material[1];

		// The first of materials.
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set
			{
				if (materials.Length == 0) materials = new Material[1];
				materials[0] = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Shader shader;

		public Material() { }

		public Material(Material source)
		{
			if (source == null) return;
			name = source.name;
			shader = source.shader;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Mesh : Object
	{
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}
}
