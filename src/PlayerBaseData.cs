/*
 * What every player has whatever the game: a name and the keys it reads. Each new instance adds
 * itself to Data.playerBaseList, where InputManager updates and resets the keys once per frame.
 */
public class PlayerBaseData
{
	public string name;
	public KeyInput keyInput;
	
	public PlayerBaseData(string aName)
	{
		name = aName;
		keyInput = new KeyInput();
		Data.playerBaseList.Add(this);
	}
}
