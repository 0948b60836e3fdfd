// Stand-in for KGF, the Kolmich Game Framework (KGFMapSystem): the minimap module, as plain state; nothing is drawn.
// It keeps its settings (target, viewport camera, map size).
using UnityEngine;

public class KGFMapSystem : KGFModule
{
	public class minimap_global_settings
	{
		// The object the map is centred on.
		public GameObject itsTarget;
	}

	public class minimap_viewport_settings
	{
		// The camera whose view the map is drawn over.
		public Camera itsCamera;
	}

	public class minimap_appearance_settings
	{
		// Size of the map on screen, as a fraction of the screen.
		public float itsSize = 0.2f;
	}

	public class KGFDataMinimap
	{
		public minimap_global_settings itsGlobalSettings = new minimap_global_settings();
		public minimap_viewport_settings itsViewport = new minimap_viewport_settings();
		public minimap_appearance_settings itsAppearanceMiniMap = new minimap_appearance_settings();

		internal KGFDataMinimap Copy()
		{
			KGFDataMinimap tCopy = new KGFDataMinimap();
			tCopy.itsGlobalSettings.itsTarget = itsGlobalSettings.itsTarget;
			tCopy.itsViewport.itsCamera = itsViewport.itsCamera;
			tCopy.itsAppearanceMiniMap.itsSize = itsAppearanceMiniMap.itsSize;
			return tCopy;
		}
	}

	public KGFDataMinimap itsDataModuleMinimap = new KGFDataMinimap();

	// Takes the map's picture of the level from above. The picture lives on a child called "photo" (made here when the
	// prefab has none), on the map system's own layer.
	public void TakePhotoOfScene()
	{
		Transform tPhoto = transform.Find("photo");
		if (tPhoto == null)
		{
			GameObject tPhotoObject = new GameObject("photo");
			tPhotoObject.layer = LayerMask.NameToLayer("mapsystem");
			tPhoto = tPhotoObject.transform;
			tPhoto.parent = transform;
			tPhoto.localPosition = Vector3.zero;
		}
	}

	// Nothing is drawn, so there is nothing to switch.
	public void SetMinimapEnabled(bool theEnable)
	{
	}

	// A copy made by Instantiate gets its own settings, so writing the clone's settings leaves the prefab's alone.
	internal override void CopiedFrom(Component source)
	{
		base.CopiedFrom(source);
		KGFMapSystem tSource = source as KGFMapSystem;
		if (tSource != null && tSource.itsDataModuleMinimap != null)
			itsDataModuleMinimap = tSource.itsDataModuleMinimap.Copy();
	}
}
