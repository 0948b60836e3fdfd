using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DataTests
{
	[Fact]
	public void SettingsTextParsesIntoTheTreeTheCodeReads()
	{
		Runtime.Reset();
		Data.Reset();
		Assert.True(Data.Shared["Weapons"].d["SubMachineGun"].d["Ammo"].i > 0);
		Assert.Equal(DicEntry.EntryType.DICTIONARY, Data.Shared["DifficultySettings"].type);
	}
}
