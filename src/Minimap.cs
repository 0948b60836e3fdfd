/*
 * Builds the minimap at level start and manages the icons shown on it. MinimapSequence creates a
 * KGFMapSystem from a prefab and takes its photo of the scene with the skybox hidden. It then
 * turns the minimap on and attaches a marker to the player. CreateMapIcon and DestroyMapIcon map
 * an object's name to an icon prefab, or to that icon's clone name, using the same substring
 * rules, so the two must be kept in step. Level 5 uses PlayerGumship_Prefab and its camera in
 * place of Player_Prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Minimap : MonoBehaviour
{
    public GameObject minimapPrefab;
    public GameObject interfaceObject;   

    public GameObject clone;    
    /// <summary>
    /// Stays null until CreateMinimap runs, which is why InterfacePanel checks it before hiding the
    /// map.
    /// </summary>
    public GameObject mapSystemObject;
    public KGFMapSystem mapSystem;
    
    public GameObject mapIconPlayerPrefab;
    public GameObject mapIconOpponentPrefab;
    public GameObject mapIconCupcakePrefab;
    public GameObject mapIconHiddenPackagePrefab;

    public GameObject mapIconPickUpHealthPrefab;
    public GameObject mapIconPickUpAmmoPrefab;
    public GameObject mapIconPickUpWeaponPrefab;

    public GameObject mapIconCheckpointPrefab;

    public GameObject testObject;

    void Awake()
    {
    }

    void Start()
    {
        StartCoroutine(MinimapSequence());
    }

    void Update()
    {
    }

    IEnumerator MinimapSequence()
    {
        // The skybox is switched off only for the photo below and is switched back on straight
        // after it.
        GameObject sky = GameObject.Find("Skybox_Prefab(Clone)");
        sky.SetActive (false);

        CreateMinimap();
        mapSystemObject.SetActive(true);
        mapSystem.enabled = true;

        // These short waits yield for at least one frame, so the new map system is enabled and
        // running before the photo is taken, and the minimap is on before the icon is attached.
        yield return new WaitForSeconds(0.001f);
        mapSystem.TakePhotoOfScene();

        sky.SetActive (true);
        mapSystem.SetMinimapEnabled(true);

        yield return new WaitForSeconds(0.001f);

        if (Data.level != 5)
        {
            CreateMapIcon(GameObject.Find("Player_Prefab"));
        }
        else
        {
            CreateMapIcon(GameObject.Find("PlayerGumship_Prefab"));
        }
    
        yield return new WaitForSeconds(2f);

        if (Data.level != 5) mapSystem.itsDataModuleMinimap.itsAppearanceMiniMap.itsSize = 0.18f;

        // Finds the photo child by name on the instantiated map system, so the prefab must contain
        // a child called photo.
        mapSystemObject.transform.Find("photo").position = new Vector3(0f, -100f, 0f);
    }

    /// <summary>
    /// Must run before anything reads mapSystem. It sets the map's follow target and viewport
    /// camera from the current level's player object, which must already be in the scene.
    /// </summary>
    public void CreateMinimap()
    {
        mapSystemObject = Instantiate(minimapPrefab) as GameObject;
        mapSystem = mapSystemObject.GetComponent<KGFMapSystem>();        

        if (Data.level != 5)
        {
            mapSystem.itsDataModuleMinimap.itsGlobalSettings.itsTarget = GameObject.Find("Player_Prefab");
        }
        else
        {
             mapSystem.itsDataModuleMinimap.itsGlobalSettings.itsTarget = GameObject.Find("PlayerGumship_Prefab");
        }

        if (Data.level != 5)
        {
            mapSystem.itsDataModuleMinimap.itsViewport.itsCamera = GameData.player.playerScript.GetActiveCamera();
        }
        else
        {
            mapSystem.itsDataModuleMinimap.itsViewport.itsCamera = GenericFunctionsScript.Search(GameObject.Find("PlayerGumship_Prefab").transform, "Camera").camera;
        }
    }

    /// <summary>
    /// Picks an icon prefab from substrings of the object's name, checked in order so the last
    /// match wins: a name like "HealthAmmoPack" matches Ammo and then Health, and gets the health
    /// icon. Names containing both CupCake and Girl get no cupcake icon, and a name that matches
    /// nothing falls back to the health icon.
    /// </summary>
    public void CreateMapIcon(GameObject mapIconGameObject)
    {
        string mapIconTargetName = mapIconGameObject.name;

        GameObject mapIconPrefab = mapIconPickUpHealthPrefab;

        if (mapIconTargetName.Contains("Player")) mapIconPrefab = mapIconPlayerPrefab;
        if (mapIconTargetName.Contains("Enemy")) mapIconPrefab = mapIconOpponentPrefab;
        if ((mapIconTargetName.Contains("CupCake")) && (!mapIconTargetName.Contains("Girl"))) mapIconPrefab = mapIconCupcakePrefab;
        if (mapIconTargetName.Contains("HiddenPackage")) mapIconPrefab = mapIconHiddenPackagePrefab;
        if (mapIconTargetName.Contains("Ammo")) mapIconPrefab = mapIconPickUpAmmoPrefab;
        if (mapIconTargetName.Contains("Health")) mapIconPrefab = mapIconPickUpHealthPrefab;
        if (mapIconTargetName.Contains("Grenades")) mapIconPrefab = mapIconPickUpWeaponPrefab;
        if (mapIconTargetName.Contains("BFG")) mapIconPrefab = mapIconPickUpWeaponPrefab;
        if (mapIconTargetName.Contains("SniperRifle")) mapIconPrefab = mapIconPickUpWeaponPrefab;
        if (mapIconTargetName.Contains("Checkpoint")) mapIconPrefab = mapIconCheckpointPrefab;


        // The icon is parented to the object with an identity local transform, so it sits on the
        // object and moves with it.
        Transform clone = ((GameObject)Instantiate(mapIconPrefab, transform.position, transform.rotation)).GetComponent<Transform>();

        clone.parent = mapIconGameObject.transform;
        clone.localScale = new Vector3(1f, 1f, 1f);
        clone.localPosition = new Vector3(0f, 0f, 0f);
        clone.localEulerAngles = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Finds the icon child by the name Unity gives an instantiated prefab, which is the prefab
    /// name plus "(Clone)", so these strings must match the prefab names. Only the first child with
    /// that name is destroyed, and nothing happens if there is none. A name that matches no rule
    /// looks for the health icon, which CreateMapIcon gave it.
    /// </summary>
    public void DestroyMapIcon(GameObject mapIconGameObject)
    {
        string mapIconTargetName = mapIconGameObject.name;

        string mapIconCloneName = "MapIconPickUpHealth(Clone)";

        if (mapIconTargetName.Contains("Player")) mapIconCloneName = "MapIconPlayer(Clone)";
        if (mapIconTargetName.Contains("Enemy")) mapIconCloneName = "MapIconOpponent(Clone)";
        if ((mapIconTargetName.Contains("CupCake")) && (!mapIconTargetName.Contains("Girl"))) mapIconCloneName = "MapIconCupcake(Clone)";
        if (mapIconTargetName.Contains("HiddenPackage")) mapIconCloneName = "MapIconHiddenPackage(Clone)";
        if (mapIconTargetName.Contains("Ammo")) mapIconCloneName = "MapIconPickUpAmmo(Clone)";
        if (mapIconTargetName.Contains("Health")) mapIconCloneName = "MapIconPickUpHealth(Clone)";
        if (mapIconTargetName.Contains("Grenades")) mapIconCloneName = "MapIconPickUpWeapon(Clone)";
        if (mapIconTargetName.Contains("BFG")) mapIconCloneName = "MapIconPickUpWeapon(Clone)";
        if (mapIconTargetName.Contains("SniperRifle")) mapIconCloneName = "MapIconPickUpWeapon(Clone)";
        if (mapIconTargetName.Contains("Checkpoint")) mapIconCloneName = "MapIconCheckpoint(Clone)";

        Transform mapIcon = mapIconGameObject.transform.Find(mapIconCloneName);        

        if (mapIcon != null)
        {
            Destroy(mapIcon.gameObject);
        }        
    }

    /// <summary>
    /// Replaces the minimap's viewport camera; mapSystem must already have been set by
    /// CreateMinimap.
    /// </summary>
    public void SetMinimapCamera(Camera minimapCamera)
    {
        mapSystem.itsDataModuleMinimap.itsViewport.itsCamera = minimapCamera;
    }
}
