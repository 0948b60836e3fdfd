/*
 * The two scenes the game's code loads by name, built as Unity's scene files would hold them, without
 * art: just the objects the code looks up (GameObject.Find, inspector fields, Transform.Find below
 * them) with the project's own components on them. "Game" runs as menu or level by Data.scene.
 * Objects are made in the scene's order: the menu script boots the game before the interface wakes,
 * and the interface is there before LevelScript.Awake looks for it. Each subtree is built inactive and
 * switched on once its fields are set, so its Awake sees them.
 */
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Runtime.RegisterScene("Loading", BuildLoading);
		Runtime.RegisterScene("Game", BuildGame);
	}

	private static void BuildLoading()
	{
		new GameObject("Loading").AddComponent<LoadingScript>();
	}

	private static void BuildGame()
	{
		Node(null, "Localization").AddComponent<Localization>();
		Node(null, "TPSCamera").AddComponent<Camera>().tag = "MainCamera";   // there when the boot applies the saved quality
		Node(null, "MenuScript").AddComponent<MenuScript>();
		Node(null, "AimTarget");
		Node(null, "BlobShadowProjector").AddComponent<Projector>();

		// Prefabs the inspector fields point at; Instantiate copies them.
		GameObject tPrefabs = Node(null, "Prefabs", false);
		GameObject tPickUp = Node(tPrefabs, "PickUp");
		tPickUp.tag = "PickUpDynamic";
		foreach (string tName in new[] { "PickUpHeader", "PickUpHeaderStroke", "PickUpDescription", "PickUpDescriptionStroke" })
			Part<UILabel>(tPickUp, tName);
		GameObject tMapSystem = Node(tPrefabs, "MapSystem");
		tMapSystem.AddComponent<KGFMapSystem>();
		UIFont[] tFonts = new UIFont[5];
		for (int i = 0; i < tFonts.Length; i++)
			tFonts[i] = Part<UIFont>(tPrefabs, "Font" + i);

		GameObject tRoot = Node(null, "Interface", false);
		InterfaceScript tIS = tRoot.AddComponent<InterfaceScript>();
		tIS.interfaceRoot = tRoot;
		tIS.interfaceCamera = Node(tRoot, "InterfaceCamera", false);
		tIS.interfaceCamera.AddComponent<Camera>();
		GameObject tAnchor = tIS.interfaceAnchor = Node(tIS.interfaceCamera, "Anchor", false);

		// Menu: the title intro and its buttons.
		MenuPanel tMenu = Part<MenuPanel>(tAnchor, "MenuPanel", false);
		tIS.menuPanel = tMenu.menuPanel = tMenu.gameObject;
		tMenu.interfaceScript = tIS;
		tMenu.menuBackground1Panel = Node(tIS.menuPanel, "MenuBackground1Panel");
		tMenu.swipe = Art(tIS.menuPanel, "Swipe").animation;
		tMenu.logo = Node(tIS.menuPanel, "Logo", false);
		tMenu.massacre = Part<TweenScale>(tIS.menuPanel, "Massacre", false).gameObject;
		tMenu.three = Part<TweenScale>(tIS.menuPanel, "Three", false).gameObject;
		tMenu.menuButtons = Buttons(Node(tIS.menuPanel, "MenuButtons", false), "StartGameButton", "CreditsButton", "HowToPlayButton", "MoreGamesButton");
		tMenu.languages = Node(tIS.menuPanel, "Languages", false);
		tMenu.languageSelectButton = Node(tIS.menuPanel, "LanguageSelectButton");
		tMenu.languageSelector = Part<LanguageSelector>(tMenu.languages, "LanguageSelector");

		tIS.brandingPanel = Buttons(Node(tAnchor, "BrandingPanel"), "BrandingButton");
		tIS.selectionBackgroundPanel = Node(tAnchor, "SelectionBackgroundPanel", false);
		tIS.optionsPanel = Buttons(Node(tAnchor, "OptionsPanel", false), "MusicToggleButton", "SFXToggleButton", "QualityToggleButton", "FullScreenButton", "HowToPlayButton");
		tIS.invertMouseToggleButtonSprite = Part<UISprite>(tIS.optionsPanel, "InvertMouseToggleButton");
		tIS.killCamToggleButtonSprite = Part<UISprite>(tIS.optionsPanel, "KillCamToggleButton");

		// The new-game screens; the windowed ones show their content when the window's tween ends.
		tIS.selectYourCostumePanel = Node(tAnchor, "SelectYourCostumePanel", false);
		GameObject tCostumes = Window(tIS.selectYourCostumePanel, tRoot);
		tIS.candy1Sprite = Part<UISprite>(tCostumes, "SelectCandy1Button");
		tIS.candy2Sprite = Part<UISprite>(tCostumes, "SelectCandy2Button");
		tIS.candy3Sprite = Part<UISprite>(tCostumes, "SelectCandy3Button");
		for (int i = 1; i <= 3; i++)
			Buttons(tCostumes, "SelectCandy" + i + "Outfit1Button", "SelectCandy" + i + "Outfit2Button", "SelectCandy" + i + "Outfit3Button");
		tIS.selectLevelPanel = Node(tAnchor, "SelectLevelPanel", false);
		Buttons(Window(tIS.selectLevelPanel, tRoot), "SelectLevel1Button", "SelectLevel2Button", "SelectLevel3Button",
			"SelectLevel4Button", "SelectLevel5Button", "SelectLevel6Button", "ToStartButton");
		tIS.selectDifficultyPanel = Node(tAnchor, "SelectDifficultyPanel", false);
		Buttons(Window(tIS.selectDifficultyPanel, tRoot), "DifficultyEasyButton", "DifficultyAverageButton", "DifficultyHardButton", "DifficultyHeroicButton");
		tIS.storyPanel = Buttons(Node(tAnchor, "StoryPanel", false), "StoryNextButton");
		tIS.controlsPanel = Node(tAnchor, "ControlsPanel", false);
		tIS.controlsButtons = Buttons(Node(Window(tIS.controlsPanel, tRoot), "ControlsButtons"), "ControlsCloseButton", "ControlsNextButton", "ToStartButton");
		tIS.creditsPanel = Part<CreditsPanel>(tAnchor, "CreditsPanel", false).gameObject;
		Buttons(Window(tIS.creditsPanel, tRoot), "BackButton", "ToStartButton");

		// In-game screens.
		tIS.pausePanel = Buttons(Node(tAnchor, "PausePanel", false), "ResumeButton", "QuitButton", "HowToPlayButton");
		tIS.pauseScript = tIS.pausePanel.AddComponent<PausePanel>();
		tIS.confirmationPanel = Buttons(Node(tAnchor, "ConfirmationPanel", false), "YesButton", "NoButton");
		tIS.gameOverPanel = Node(tAnchor, "GameOverPanel", false);
		Part<UILabel>(tIS.gameOverPanel, "GameOverScoreValue");
		tIS.gameOverButtons = Buttons(Node(tIS.gameOverPanel, "GameOverButtons"), "RetryButton", "MainMenuButton", "QuitButton", "SubmitScoreButton");
		tIS.theEndPanel = Node(tAnchor, "TheEndPanel", false);
		tIS.overlayPanel = Node(tAnchor, "OverlayPanel");
		foreach (string tName in new[] { "OverlayBlood", "OverlayLowHealth", "OverlayScope" })
			Part<UISprite>(tIS.overlayPanel, tName, false).gameObject.AddComponent<TweenColor>();

		// The HUD.
		InterfacePanel tHud = tIS.interfacePanelScript = Part<InterfacePanel>(tAnchor, "InterfacePanel", false);
		tIS.interfacePanel = tHud.interfacePanel = tHud.gameObject;
		tHud.interfaceScript = tIS;
		Ammo tAmmo = Part<Ammo>(tHud.interfacePanel, "Ammo", false);
		tHud.ammo = tAmmo.gameObject;
		tAmmo.ammoValue = Node(tHud.ammo, "AmmoValue");
		tHud.ammoValue = tAmmo.ammoValueLabel = Part<UILabel>(tAmmo.ammoValue, "AmmoValueLabel");
		tAmmo.ammoLabel = Part<UILabel>(tHud.ammo, "AmmoLabel");
		tHud.weaponValue = tAmmo.weaponLabel = Part<UILabel>(tHud.ammo, "WeaponLabel");
		tAmmo.heatBarBackground = Node(tHud.ammo, "HeatBarBackground");
		tAmmo.heatBar = Part<UIFilledSprite>(tHud.ammo, "HeatBar").gameObject;
		tAmmo.heatBarWarning = Node(tHud.ammo, "HeatBarWarning");
		tAmmo.heatBarWarningLabel = Node(tHud.ammo, "HeatBarWarningLabel");
		tAmmo.smallFont = tFonts[0]; tAmmo.betweenFont = tFonts[1]; tAmmo.mediumFont = tFonts[2];
		tAmmo.largeFont = tFonts[3]; tAmmo.ultraLargeFont = tFonts[4];
		Crosshair tCrosshair = Part<Crosshair>(tHud.interfacePanel, "Crosshair", false);
		tHud.crosshair = tCrosshair.gameObject;
		tCrosshair.crosshairSprite = tHud.crosshair.AddComponent<UISprite>();
		tHud.health = Node(tHud.interfacePanel, "Health", false);
		tHud.healthBar = Part<UIFilledSprite>(tHud.health, "HealthBar");
		Jetpack tJetpack = Part<Jetpack>(tHud.interfacePanel, "Jetpack", false);
		tHud.jetpack = tJetpack.gameObject;
		tJetpack.jetpackBar = Part<UIFilledSprite>(tHud.jetpack, "JetpackBar");
		tJetpack.jetpackWarning = Part<UIFilledSprite>(tHud.jetpack, "JetpackWarning");
		tHud.killStreak = Node(tHud.interfacePanel, "KillStreak", false);
		foreach (string tName in new[] { "KillStreakCounter", "KillStreakCounterStroke" })
			Part<UILabel>(tHud.killStreak, tName).gameObject.AddComponent<TweenScale>().enabled = false;
		tHud.score = Node(tHud.interfacePanel, "Score");   // on at the start: InterfacePanel.Awake finds ScoreValue
		tHud.scoreValue = Part<UILabel>(tHud.score, "ScoreValue");
		tHud.message = Buttons(Node(tHud.interfacePanel, "Message", false), "MessageCloseButton");
		Part<UILabel>(tHud.message, "MessageLabel");
		tHud.pickUps = Node(tHud.interfacePanel, "PickUps", false);
		tHud.pickUpPrefab = tPickUp;
		Buttons(tHud.score, "PauseButton");   // shows and hides with the HUD (InterfaceActive): not in cut-scenes or pop-ups

		// The minimap, with its viewport camera and the prefabs it places.
		Minimap tMinimap = tIS.minimap = tHud.miniMap = Part<Minimap>(tHud.interfacePanel, "Minimap");
		tMinimap.interfaceObject = tRoot;
		tMinimap.minimapPrefab = tMapSystem;
		tMinimap.mapIconPlayerPrefab = Node(tPrefabs, "MapIconPlayer");
		tMinimap.mapIconOpponentPrefab = Node(tPrefabs, "MapIconOpponent");
		tMinimap.mapIconCupcakePrefab = Node(tPrefabs, "MapIconCupcake");
		tMinimap.mapIconHiddenPackagePrefab = Node(tPrefabs, "MapIconHiddenPackage");
		tMinimap.mapIconPickUpHealthPrefab = Node(tPrefabs, "MapIconPickUpHealth");
		tMinimap.mapIconPickUpAmmoPrefab = Node(tPrefabs, "MapIconPickUpAmmo");
		tMinimap.mapIconPickUpWeaponPrefab = Node(tPrefabs, "MapIconPickUpWeapon");
		tMinimap.mapIconCheckpointPrefab = Node(tPrefabs, "MapIconCheckpoint");
		UIViewport tViewport = Part<UIViewport>(tMinimap.gameObject, "MinimapViewport");
		tViewport.sourceCamera = tIS.interfaceCamera.GetComponent<Camera>();
		tViewport.topLeft = Node(tMinimap.gameObject, "TopLeft").transform;
		tViewport.bottomRight = Node(tMinimap.gameObject, "BottomRight").transform;

		tRoot.SetActive(true);

		GameObject tLevel = Node(null, "LevelScript", false);
		tLevel.AddComponent<LevelScript>().interfaceRoot = tRoot;
		tLevel.SetActive(true);
	}

	// An object under aParent (or a root), on or off.
	private static GameObject Node(GameObject aParent, string aName, bool aActive = true)
	{
		GameObject tObject = new GameObject(aName);
		if (aParent != null)
			tObject.transform.parent = aParent.transform;
		tObject.SetActive(aActive);
		return tObject;
	}

	// A child carrying one component.
	private static T Part<T>(GameObject aParent, string aName, bool aActive = true) where T : Component
	{
		return Node(aParent, aName, aActive).AddComponent<T>();
	}

	// Art the scene holds (the swipe: a sprite with its animation clip), from a "Menu" bundle; when it is not there, a blank
	// placeholder, whose animation plays a 1-second clip.
	private static GameObject Art(GameObject aParent, string aName)
	{
		GameObject tObject = (GameObject)Object.Instantiate(AssetBundle.CreateFromFile("Menu").Load(aName, typeof(GameObject)));
		tObject.name = aName;
		tObject.transform.parent = aParent.transform;
		return tObject;
	}

	// Buttons by name under aParent (NGUI sends their clicks to the interface); gives aParent back.
	private static GameObject Buttons(GameObject aParent, params string[] aNames)
	{
		foreach (string tName in aNames)
			Node(aParent, tName);
		return aParent;
	}

	// "<Panel>Window", whose scale tween tells the interface TweenDone when it ends, and "<Panel>Content",
	// hidden until then; gives the content.
	private static GameObject Window(GameObject aPanel, GameObject aReceiver)
	{
		TweenScale tTween = Part<TweenScale>(aPanel, aPanel.name + "Window");
		tTween.duration = 0.5f;
		tTween.eventReceiver = aReceiver;
		tTween.callWhenFinished = "TweenDone";
		return Node(aPanel, aPanel.name + "Content", false);
	}
}
