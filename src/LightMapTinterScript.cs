/*
 * Darkens the player's materials in the level's shadows. Each frame it looks straight down from the
 * player against the given layers and reads the baked lightmap under the feet (the ground or the
 * buildings lightmap, at the hit's second UV set, as the bullet decals do). The sample becomes the
 * materials' main colour; with nothing below, they are left white.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightMapTinterScript : MonoBehaviour
{
	// How far below the player the ground is looked for.
	private const float RAYLENGTH = 10.0f;

	private int pLayerMask;
	private List<Material> pMaterials;

	public void Initialize(int aLayerMask, List<Material> aMaterials)
	{
		pLayerMask = aLayerMask;
		pMaterials = aMaterials;
	}

	void Update()
	{
		Color tTint = Color.white;

		RaycastHit tHit;
		// Starts half a unit up so a player standing on the surface still finds it.
		if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out tHit, RAYLENGTH, pLayerMask))
		{
			Texture2D tLightMap = tHit.collider.gameObject.layer == GameData.buildingsLayer ? LevelScript.lightMapBuildingTexture : LevelScript.lightMapGroundTexture;
			Color tSample = tLightMap.GetPixel((int)(tHit.textureCoord2.x * tLightMap.width), (int)(tHit.textureCoord2.y * tLightMap.height));
			tTint = new Color(tSample.r, tSample.g, tSample.b, 1.0f);
		}

		foreach (Material tMaterial in pMaterials)
		{
			// "_Color" is the main colour (Material.color) of the character shaders.
			tMaterial.SetColor("_Color", tTint);
		}
	}
}
