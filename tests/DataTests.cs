/*
 * Checks the settings data in two ways. First, the text parses into typed DicEntry values, and an
 * entry answers to the accessor of its type. Second, for each level 1 to 6 and each of the four
 * difficulties, every key listed in ReadKeys exists with the listed type. The level test gathers
 * what the level spawns and plays from its events file, either waves of enemy sets or Easy
 * triggers. It fills the placeholder sets from that, expands each ReadKeys row with Expand, walks
 * each dotted path with Find and checks the entry with HasType. Every failure is collected, so one
 * run reports all absent keys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DataTests
{
	[Fact]
	public void SettingsTextParsesIntoTheTreeTheCodeReads()
	{
		Runtime.Reset();
		Data.Reset();
		Dictionary<string, DicEntry> leprechaun = Data.Shared["Enemies"].d["Leprechaun"].d;
		// Score is an INT entry, yet its f accessor also yields 100f, so an int entry also serves
		// a float read. Health, in contrast, is stored as FLOAT.
		Assert.Equal(100, leprechaun["Score"].i);
		Assert.Equal(100f, leprechaun["Score"].f);
		Assert.Equal(DicEntry.EntryType.FLOAT, leprechaun["Health"].type);
		Assert.Equal("Cookie", leprechaun["Projectile"].s);
		Assert.True(leprechaun["Patrol"].b);
		// Offset is a three-entry list, and VectorFromList turns it into the Vector3 the camera
		// uses.
		Assert.Equal(new Vector3(0.5f, 1.5f, -4f), GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["Default"].d["Offset"].l));
		Assert.Equal(90, Data.Shared["Level1Intro"].d["MotherShipIntroApproach"].d["Length"].i);

		// An enemy set mixes STRING entries (enemy names) with INT entries, so both the types and
		// the INT's value are checked.
		List<DicEntry> set = Data.Shared["EnemySet"].d["HordeLeprechauns"].l;
		Assert.Equal(new[] { DicEntry.EntryType.STRING, DicEntry.EntryType.INT }, new[] { set[0].type, set[1].type });
		Assert.Equal(500, set[1].i);
	}

	// The keys the level build (LevelScript, the player's or gumship's scripts, the managers, the boss) and each
	// enemy's start read, as "levels | path: key=type ...". Levels: digits, or * for all. Types: f number, i whole
	// number, s text, b true/false, v [x, y, z], c colour [r, g, b(, a)], l list, d table. {X} runs over the set X
	// (see Sets); a path starting with @ is in the level's events file.
	private static readonly string[] ReadKeys = {
		"*     | Player: RunSpeed=f JumpHeight=f",
		"*     | Camera: Sensitivity=f",
		"12346 | Camera: ZoomSensitivity=f",
		"12346 | Camera.Default: FoV=f Offset=v",
		"12346 | Camera.FPS: FoV=f",
		"12346 | Camera.Weapon: Offset=v FoV=f RotationOffset=v",
		"5     | Camera: GumshipTurretYawSmooth=f GumshipTurretPitchSmooth=f",
		"5     | Camera.{Y}: FoV=f Offset=v RotationOffset=v",
		"12346 | Jetpack: Fuel=f FuelReplenish=f FuelUsage=f JetpackAcceleration=f BurnoutTime=f Force=f",
		"*     | Weapons.{G}: Ammo=i Speed=f Firerate=f SpreadAngle=f Sound=s Damage=f LifeTime=f",
		"*     | Weapons.{W}: PositionOffsetTP=v RotationOffsetTP=v PositionOffsetFP=v RotationOffsetFP=v",
		"*     | Weapons.{X}: Ammo=i Speed=f Firerate=f SpreadAngle=f Damage=f",
		"*     | Weapons.Melee: Damage=f",
		"12346 | WeaponsZoom.{Z}: ZoomSpeedIn=f ZoomSpeedOut=f FOVFP=f FOVWeapon=f FOVTP=f",
		"5     | GumshipWeapons.{M}: Ammo=i Firerate=f overheating=f Speed=f Damage=f LifeTime=f cooldown=f",
		"*     | KillCam: ViewKillTime=f KillCamSlowMotion=f StopKillCamDist=i",
		"*     | KillCam.KillCamSetting1: Offset=v",
		"*     | KillComboSettings: ComboTimeWindow=f",
		"*     | KillComboSettings.{K}: MinKills=i BaseScore=i ScorePerKill=i Name=s",
		"*     | Misc: MusicVolume=f MusicPauseVolume=f HeadShotBonusScore=i NumHiddenPackages=i TauntChance=f",
		"5     | Misc: PathSpeed=f GumShipSmokeAtHealth=f",
		"*     | Checkpoint: Range=i",
		"12345 | LevelCheckpoints.Level{N}: Level{N}Checkpoint{Q}=s",
		"12345 | UnlockedLevels: Level{N}=l",
		"*     | Medals.Medal4: Data=i",
		"*     | AmbientStyle.Level{N}: AL=c FC=c FSD=f FED=f FD=f",
		"*     | CutScenes.Level{N}{C}: Duration=f StartHold=f EndHold=f HoldAtFinish=b FoV=f",
		"1     | Level1Intro: LeprechaunSpawnRate=f",
		"1     | Level1Intro.MotherShipIntroApproach: Length=i",
		"5     | BossPhase.{B}: Length=i",
		"5     | MotherShip: RotateAnimStep1Frame=i RotateAnimStep2Frame=i",
		"5     | MotherShip.Phase1: Health=i RotationSpeed=f Score=i",
		"5     | MotherShip.Phase2: Health=i RotationSpeed=f Score=i",
		"5     | MotherShip.Phase3: Health=i Score=i NumMouthProjectiles=i IntervalBetweenProjectiles=f ProjectileDamage=f Projectile=s",
		"5     | MotherShip.DoughRoller: HitFrame=i GrabRollerFrame=i AnticipationTime=f Health=f Damage=f IdleTimeAfterHit=f",
		"5     | MotherShip.CherryBomb: GrabCherryFrame=i ThrowCherryFrame=i Damage=f Health=f Projectile=s IdleTimeAfterHit=f",
		"5     | MotherShip.Glasses: LaserDuration=f Damage=f Health=f StartUpTime=f AngularSpeed=f ForceHitAtEnd=b",
		"5     | MotherShip.{F}: Health=f AngleOfFire=f WeaponCooldown=f Damage=f Projectile=s Score=i",
		"6     | @Settings: RandomizeWavesAfterWave=i",
		"*     | EnemySet: {S}=l",
		"*     | DifficultySettings.{D}: OpponentHealthMultiplier=f DamageMultiplier=f FireAccuracyMultiplier=f WeaponCooldownMultiplier=f ProjectileSpeedMultiplier=f",
		"*     | Enemies.{T}: Model=s Material=s Scale=f Health=f Score=i FloatDist=f MoveSpeed=f MeleeRunSpeed=f MeleeRange=f RangedRange=f NoticeRange=f MeleeDamage=f RangedDamage=f FireAccuracy=f WeaponCooldown=f Projectile=s Patrol=b",
		"*     | Projectiles.{P}: Speed=f ImpactSound=s PlayerCamShake=f PlayerGumShipCamShake=f",
		"*     | Projectiles.{E}: ImpactEffect=s",
		"*     | Projectiles.{H}: TurnSpeed=f",
	};

	// The script that fires each enemy model's shots (EnemyManager.SpawnNewEnemy supports these models), and the
	// boss parts' shots: every shot script reads ImpactEffect but UziBullet; the homing ones read TurnSpeed too.
	private static readonly Dictionary<string, string> ShotOfModel = new Dictionary<string, string> {
		{ "Leprechaun", "Cookie" }, { "Torbbit", "" }, { "CupCakeGirl", "EnemyRocket" }, { "Cherub", "Arrow" },
		{ "CandyAppleCrip", "UziBullet" }, { "HuggyBear", "Berry" }, { "GunnerBear", "EnemyRocket" },
		{ "Creampuff", "" }, { "EnemyGumShip", "UziBullet" } };
	/// <summary>
	/// Maps a MotherShip part key to the script that fires its shot. Only level 5 adds these, and
	/// it reads each part's Projectile.
	/// </summary>
	private static readonly Dictionary<string, string> ShotOfBossPart = new Dictionary<string, string> {
		{ "Phase3", "Barf" }, { "CherryBomb", "CherryBomb" }, { "CherryGun", "CreamShot" }, { "FlameGun", "FollowRocket" } };
	/// <summary>
	/// The shots in this list make their projectile read TurnSpeed as well, through placeholder H.
	/// </summary>
	private static readonly string[] HomingShots = { "Barf", "CherryBomb", "FollowRocket" };

	// Spawned or played by the code itself rather than by the events.
	private static readonly Dictionary<int, string> CodeEnemies = new Dictionary<int, string> {
		{ 1, "Leprechaun LeprechaunBlue" }, { 5, "MotherShip" } };
	/// <summary>
	/// Cut scenes started by code are seeded into the {C} list before any found in the events.
	/// </summary>
	private static readonly Dictionary<int, string> CodeCutScenes = new Dictionary<int, string> {
		{ 1, "CamIntroMotherShipEnter CamIntroCandy CamIntroEnemyDrop" },
		{ 5, "CamBossIntro CamBossPhase1Explode CamBossPhase1Crash CamBossPhase2Start CamBossPhase2Death CamBossPhase3Death CamOutro1 CamOutro2 CamOutro3" } };

	/// <summary>
	/// The whole key check runs once per difficulty. Each miss is prefixed with its difficulty, so
	/// the same absent key appears once for each of the four.
	/// </summary>
	private static readonly string[] Difficulties = { "Easy", "Average", "Difficult", "Heroic" };
	/// <summary>
	/// In an old-format trigger, a key that is neither StartCutScene nor in this set counts as a
	/// spawn, and its string value is added as an enemy name.
	/// </summary>
	private static readonly HashSet<string> EventCommands = new HashSet<string> {
		"Finish", "PlayerDeath", "PopUpMessage", "SetAnimationSpeed", "LockCameraForward", "RemoveGameObject",
		"StartCutScene", "RemoveEnemiesBeforeTrigger" };

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	[InlineData(6)]
	public void EveryKeyTheLevelBuildAndItsEnemiesReadIsThere(int level)
	{
		Runtime.Reset();
		Data.Reset();
		Data.level = level;
		// Only the level's events file is read here; the shared settings come from Data.Shared.
		Dictionary<string, DicEntry> events = TriggerManager.GetLevelEvents("Level" + level);
		Dictionary<string, DicEntry> shared = Data.Shared;

		// What the level spawns and plays: the Easy events run (old format), or the waves' enemy sets (horde).
		List<string> spawned = new List<string>();
		List<string> cutScenes = Words(CodeCutScenes, level);
		List<string> sets = new List<string>();
		// A level with a Waves table is a horde level, and its waves name enemy sets instead of
		// enemies.
		if (events.ContainsKey("Waves"))
		{
			// Wave entries that are STRINGs and not pick-ups have the form set:spawner. For
			// example, "HordeLeprechauns:A" gives "HordeLeprechauns". INT entries, the delays, are
			// skipped.
			foreach (DicEntry wave in events["Waves"].d.Values)
				foreach (DicEntry entry in wave.l.Where(e => e.type == DicEntry.EntryType.STRING && !e.s.StartsWith("PickUp_")))
					sets.Add(entry.s.Split(':')[0]);
			// Only sets that exist in EnemySet add enemies. An unknown set still stays in sets, so
			// the EnemySet.{S}=l row reports it.
			foreach (string set in sets.Where(s => shared["EnemySet"].d.ContainsKey(s)))
				spawned.AddRange(shared["EnemySet"].d[set].l.Where(e => e.type == DicEntry.EntryType.STRING).Select(e => e.s.Split(':')[0]));
			// The wave count must exceed RandomizeWavesAfterWave. For example, 5 waves with a
			// value of 4 passes, while a value of 5 fails. A level without Settings throws here
			// instead of listing the key.
			int randomFrom = events["Settings"].d["RandomizeWavesAfterWave"].i;
			Assert.True(events["Waves"].d.Count > randomFrom, "no wave to draw at random");
			// Wave keys must run from Wave1 to WaveN without gaps, N being the table's count.
			for (int wave = 1; wave <= events["Waves"].d.Count; wave++)
				Assert.True(events["Waves"].d.ContainsKey("Wave" + wave), "waves are not numbered 1 to " + events["Waves"].d.Count);
		}
		else
		{
			// Old-format levels use only the triggers whose key ends in Easy.
			foreach (KeyValuePair<string, DicEntry> trigger in events.Where(e => e.Key.EndsWith("Easy")))
				foreach (KeyValuePair<string, DicEntry> command in trigger.Value.d)
				{
					if (command.Key == "StartCutScene")
						cutScenes.Add(command.Value.s);
					else if (!EventCommands.Contains(command.Key))
						spawned.Add(command.Value.s);
				}
		}
		// Enemies spawned by code are added to the spawned ones, and the names are de-duplicated
		// so each one's keys are checked once per difficulty.
		List<string> enemies = spawned.Concat(Words(CodeEnemies, level)).Distinct().ToList();

		List<string> missing = new List<string>();
		foreach (string difficulty in Difficulties)
		{
			// Rebuilt for each difficulty. {D} is the only placeholder whose value changes, while
			// P, E and H are recomputed below from the same data. K takes every KillComboSettings
			// key starting with KillCombo.
			Dictionary<string, List<string>> placeholders = new Dictionary<string, List<string>> {
				{ "N", new List<string> { level.ToString() } },
				{ "D", new List<string> { difficulty } },
				{ "T", enemies },
				{ "C", cutScenes },
				{ "S", sets },
				{ "K", shared["KillComboSettings"].d.Keys.Where(k => k.StartsWith("KillCombo")).ToList() },
				{ "G", Words("SubMachineGun Shotgun RocketLauncher Sniper") },
				{ "W", Words("SubMachineGun Shotgun RocketLauncher Sniper BFG EasterEgg") },
				{ "X", Words("BFG EasterEgg") },
				{ "Z", Words("SubMachineGun Shotgun RocketLauncher BFG EasterEgg") },
				{ "M", Words("MachineGun RocketLauncher") },
				{ "Y", Words("Gumship GumshipFPS") },
				{ "B", Words("TotalPhase RoutePhase BossPhase1 BossPhase2 BossPhase3") },
				{ "F", Words("CherryGun FlameGun") },
				{ "Q", Words("1 2 3") },
			};
			// The shots of the enemies and of the boss parts, by the script that fires them.
			List<KeyValuePair<string, string>> shots = new List<KeyValuePair<string, string>>();
			// MotherShip and names absent from Enemies are skipped. The absent ones are still
			// reported through the Enemies.{T} row. An unknown model fails the test at once.
			foreach (string enemy in enemies.Where(e => e != "MotherShip" && shared["Enemies"].d.ContainsKey(e)))
			{
				string model = shared["Enemies"].d[enemy].d["Model"].s;
				Assert.True(ShotOfModel.ContainsKey(model), "Enemies." + enemy + ".Model " + model + " is not a model EnemyManager spawns");
				// A model mapped to an empty string fires nothing, so its Projectile is not read.
				if (ShotOfModel[model] != "")
					shots.Add(new KeyValuePair<string, string>(Read(shared, "Enemies." + enemy + ".Projectile"), ShotOfModel[model]));
			}
			if (level == 5)
				foreach (KeyValuePair<string, string> part in ShotOfBossPart)
					shots.Add(new KeyValuePair<string, string>(Read(shared, "MotherShip." + part.Key + ".Projectile"), part.Value));
			// P holds all shot names, E leaves out those fired by the UziBullet script, and H
			// keeps only the homing ones.
			placeholders["P"] = shots.Select(s => s.Key).Distinct().ToList();
			placeholders["E"] = shots.Where(s => s.Value != "UziBullet").Select(s => s.Key).Distinct().ToList();
			placeholders["H"] = shots.Where(s => HomingShots.Contains(s.Value)).Select(s => s.Key).Distinct().ToList();

			foreach (string row in ReadKeys)
			{
				string[] parts = row.Split('|');
				string levels = parts[0].Trim();
				// The level column holds digits or *. For example, "12346" skips level 5, and
				// levels are single digits, so Contains is enough.
				if (levels != "*" && !levels.Contains(level.ToString()))
					continue;
				foreach (string expanded in Expand(parts[1].Trim(), placeholders))
				{
					string[] pathAndKeys = expanded.Split(':');
					string path = pathAndKeys[0].Trim();
					// A path starting with @ is looked up in the events and all others in the
					// shared settings. For example, "@Settings" with RandomizeWavesAfterWave gives
					// Settings.RandomizeWavesAfterWave in the events.
					Dictionary<string, DicEntry> root = path.StartsWith("@") ? events : shared;
					foreach (string key in pathAndKeys[1].Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
					{
						string[] keyAndType = key.Split('=');
						string full = path.TrimStart('@') + "." + keyAndType[0];
						// Only the type code's first letter counts.
						if (!HasType(Find(root, full), keyAndType[1][0]))
							missing.Add(difficulty + ": " + full + " (" + keyAndType[1] + ")");
					}
				}
			}

			// The enemy caching reads the events of the player's difficulty: it must find every model the level spawns.
			List<string> cached = TriggerManager.GetEnemiesUsedInLevel(level, difficulty);
			// Only enemies spawned by the events are compared, not those added by code. Each one's
			// Model must appear in the caching list for this difficulty.
			foreach (string enemy in spawned.Where(e => shared["Enemies"].d.ContainsKey(e)))
				if (!cached.Contains(shared["Enemies"].d[enemy].d["Model"].s))
					missing.Add(difficulty + ": enemy caching lacks " + enemy);
		}
		// Runtime.Log must hold no line about an unknown enemy.
		Assert.DoesNotContain(Runtime.Log, l => l.Contains("Unknown enemy"));
		// Distinct collapses repeats. sets is not de-duplicated, so a set used by two waves
		// expands the EnemySet row twice.
		Assert.Empty(missing.Distinct());
	}

	/// <summary>
	/// Splits on spaces and drops empty pieces, so repeated spaces are harmless.
	/// </summary>
	private static List<string> Words(string aText)
	{
		return aText.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).ToList();
	}

	/// <summary>
	/// A level with no row in the table gets an empty list.
	/// </summary>
	private static List<string> Words(Dictionary<int, string> aTable, int aLevel)
	{
		return aTable.ContainsKey(aLevel) ? Words(aTable[aLevel]) : new List<string>();
	}

	// Every text with each {X} replaced by each value of set X.
	private static IEnumerable<string> Expand(string aText, Dictionary<string, List<string>> aSets)
	{
		// Takes the first {X}. Replace swaps every occurrence of that same placeholder at once,
		// and the recursion handles the next one. For example, "Level{N}Checkpoint{Q}" with N = 2
		// gives three texts. An empty set yields no texts, so the row checks nothing.
		Match placeholder = Regex.Match(aText, @"\{([A-Z])\}");
		if (!placeholder.Success)
			return new[] { aText };
		return aSets[placeholder.Groups[1].Value].SelectMany(v => Expand(aText.Replace(placeholder.Value, v), aSets));
	}

	/// <summary>
	/// Walks the dotted path one key at a time. It returns null as soon as a key is absent or the
	/// entry reached has no table to go into.
	/// </summary>
	private static DicEntry Find(Dictionary<string, DicEntry> aRoot, string aPath)
	{
		DicEntry entry = null;
		foreach (string key in aPath.Split('.'))
		{
			if (aRoot == null || !aRoot.ContainsKey(key))
				return null;
			entry = aRoot[key];
			aRoot = entry.d;
		}
		return entry;
	}

	/// <summary>
	/// Gives the entry's string, or a "(path missing)" text that keeps the caller going.
	/// </summary>
	private static string Read(Dictionary<string, DicEntry> aRoot, string aPath)
	{
		DicEntry entry = Find(aRoot, aPath);
		return entry == null ? "(" + aPath + " missing)" : entry.s;
	}

	/// <summary>
	/// f accepts INT or FLOAT, while i needs INT. s must be non-empty. v needs exactly three
	/// numbers, and c needs three or four. Any other code is false.
	/// </summary>
	private static bool HasType(DicEntry aEntry, char aType)
	{
		if (aEntry == null)
			return false;
		bool number = aEntry.type == DicEntry.EntryType.INT || aEntry.type == DicEntry.EntryType.FLOAT;
		List<DicEntry> list = aEntry.type == DicEntry.EntryType.LIST ? aEntry.l : null;
		switch (aType)
		{
			case 'f': return number;
			case 'i': return aEntry.type == DicEntry.EntryType.INT;
			case 's': return aEntry.type == DicEntry.EntryType.STRING && aEntry.s.Length > 0;
			case 'b': return aEntry.type == DicEntry.EntryType.BOOL;
			case 'd': return aEntry.type == DicEntry.EntryType.DICTIONARY;
			case 'l': return list != null;
			case 'v': return list != null && list.Count == 3 && list.All(HasNumber);
			case 'c': return list != null && (list.Count == 3 || list.Count == 4) && list.All(HasNumber);
		}
		return false;
	}

	/// <summary>
	/// A number is any entry that passes the f check, so lists of ints count as vectors.
	/// </summary>
	private static bool HasNumber(DicEntry aEntry)
	{
		return HasType(aEntry, 'f');
	}
}
