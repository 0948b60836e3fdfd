/*
 * One asset bundle the loading scene has to open before the next scene uses it, e.g.
 * ("Levels", "Level3"). The group says what kind of bundle it is; the name is the bundle Loader reads.
 */
public class BundleEntry
{
	public string group;
	public string name;
	
	public BundleEntry(string aGroup, string aName)
	{
		group = aGroup;
		name = aName;
	}
}
