// Stand-in for the Unity engine (UnityEngine.Renderer, Material, Texture, Texture2D): held drawing state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] pMaterials;
		private bool pOwnMaterials;   // the materials are this renderer's own instances (Unity's .material rule)

		// Local box of the mesh; content may set it, else a unit box at the object's origin.
		internal Vector3 boundsCenter = Vector3.zero;
		internal Vector3 boundsSize = Vector3.one;

		public bool enabled { get; set; } = true;

		// World box: the local box moved to the transform and scaled by the whole hierarchy's scale.
		public Bounds bounds
		{
			get
			{
				Vector3 tScale = Vector3.one;
				for (Transform t = transform; t != null; t = t.parent)
					tScale = Vector3.Scale(tScale, t.localScale);
				Vector3 tSize = Vector3.Scale(boundsSize, tScale);
				return new Bounds(transform.TransformPoint(boundsCenter), new Vector3(Mathf.Abs(tSize.x), Mathf.Abs(tSize.y), Mathf.Abs(tSize.z)));
			}
		}

		// Art is not here: a renderer starts with one blank material of its own; a placeholder's (a mesh whose
		// submeshes are not known) with a few, so code that fills a multi-material mesh's slots runs through.
		private const int PlaceholderSlots = 4;

		private Material[] Materials
		{
			get
			{
				if (pMaterials == null)
				{
					pMaterials = new Material[(object)owner != null && owner.placeholder ? PlaceholderSlots : 1];
					for (int i = 0; i < pMaterials.Length; i++)
						pMaterials[i] = new Material("Default-Material");
					pOwnMaterials = true;
				}
				return pMaterials;
			}
		}

		public Material sharedMaterial
		{
			get { return Materials.Length > 0 ? Materials[0] : null; }
			set { SetFirst(value, false); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Materials.Clone(); }
			set { pMaterials = (Material[])value.Clone(); pOwnMaterials = false; }
		}

		// Reading gives this renderer's own copies (made on first read); writing makes the given ones its own.
		public Material material
		{
			get { MakeOwn(); return sharedMaterial; }
			set { SetFirst(value, true); }
		}

		public Material[] materials
		{
			get { MakeOwn(); return sharedMaterials; }
			set { pMaterials = (Material[])value.Clone(); pOwnMaterials = true; }
		}

		private void SetFirst(Material m, bool own)
		{
			if (Materials.Length == 0)
				pMaterials = new Material[1];
			pMaterials[0] = m;
			pOwnMaterials = own;
		}

		private void MakeOwn()
		{
			if (pOwnMaterials)
				return;
			Material[] tMats = Materials;
			for (int i = 0; i < tMats.Length; i++)
				if (tMats[i] != null)
					tMats[i] = new Material(tMats[i]);
			pOwnMaterials = true;
		}

		// A copy shares the original's materials until it asks for its own.
		internal override void CopiedFrom(Component source)
		{
			if (pMaterials != null)
				pMaterials = (Material[])pMaterials.Clone();
			pOwnMaterials = false;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, Texture> pTextures = new Dictionary<string, Texture>();

		internal Material(string name)
		{
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name + " (Instance)";
			pTextures = new Dictionary<string, Texture>(source.pTextures);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// Nothing draws here: colours and offsets are not kept.
		public void SetColor(string propertyName, Color color) { }
		public void SetTexture(string propertyName, Texture texture) { pTextures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { }

		// Unset textures are null.
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return pTextures.TryGetValue(propertyName, out t) ? t : null;
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// No pixels are kept: every pixel is white.
		public Color GetPixel(int x, int y)
		{
			return Color.white;
		}
	}
}
