/*
 * Holder of the game's single instances so every script can reach them. Each one registers itself
 * (or is created) where it starts; a second instance replaces the first.
 */
public static class Scripts
{
	public static LevelScript levelScript;
	public static InterfaceScript interfaceScript;
	// Kept across scene loads.
	public static AudioManager audioManager;
	public static MenuScript menuScript;
	public static InputManager inputManager;
	public static MedalsBaseManager medalsManager;
}
