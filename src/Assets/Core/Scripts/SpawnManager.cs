/*
 * Lays out an endless track of pooled sections. Awake builds a SpawnStructure hierarchy,
 * initialises every section and extra item, fetches a first batch in Buffer and deactivates it all
 * in Reset. ChangeToLevel must run before Spawn, which reads currentLevel and latestSection. Each
 * Spawn gets a section from DecideSection and a rotation from DecideRotation, places it from
 * latestPosition, may add an environment, obstacle or chest, then advances latestPosition and
 * latestSection. IsTimeToSpawn says when the next Spawn is due.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dallevex.Generic;
using Dallevex.NGUIExtensions;
using Dallevex.SpawnSystem;
using UnityEngine;
using Environment = Dallevex.SpawnSystem.Environment;
using Random = UnityEngine.Random;

public class SpawnManager : Singleton<SpawnManager>
{
	private GameObject spawnStructure;
	/// <summary>
	/// Lead distance for IsTimeToSpawn: with latestPosition.z at 100 and 60 here, spawning is due
	/// once the player passes z 40.
	/// </summary>
	public float spawnTriggerDistance = 60.0f;
	public LevelDb levelDb;
	public EtcDb etcDb;
	
	/// <summary>
	/// Previous section placed; its Displacement offsets the next placement and its NextSections
	/// drive chaining.
	/// </summary>
	private Section latestSection;

	public Vector3 latestPosition;
    private Vector3 latestRotation;
	
	private Level currentLevel;
	private Environment latestEnvironment;
	private Vector3 latestEnvironmentRotation;

    public Vector3 standardDisplacement = new Vector3(0.0f, 0.0f, 5.0f);

    /// <summary>
    /// Random NextSections picks allowed before DecideSection forces the first entry.
    /// </summary>
    private int nextSectionLimit = 10;
	public Tutorial tutorialArea;
	public GameObject tutorialUI;

    private bool lastWasRotatedRight = false;
    /// <summary>
    /// Set while following a NextSections chain so DecideRotation answers AsLast.
    /// </summary>
    private bool rotateAsLast = false;

    /// <summary>
    /// Set true only when DecideSection's fallback picks the standard section, and Spawn adds
    /// obstacles only when it is set. Chained picks keep the previous value.
    /// </summary>
    private bool spawnOb;

	
	/// <summary>
	/// Covers every level, not just the current one.
	/// </summary>
	private void DeactivateAll()
	{
		levelDb.levels.ForEach(l =>
		{
			GetStaticSectionsInLevel(l).ForEach(s => s.DeactivateAll());
			GetDynamicSpawnablesInLevel(l).ForEach(s => s.spawnables.ForEach(sp => sp.DeactivateAll()));
		});
	}

	private List<SpawnableObject> GetStaticSectionsInLevel(Level level)
	{
		var list = new List<SpawnableObject>();

		list.Add(level._End);
		list.Add(level._Slide);
		list.Add(level._Standard);
		
		return list;
	}

	/// <summary>
	/// Awake names each group's parent GameObject from these names.
	/// </summary>
	private List<DynamicSpawnable> GetDynamicSpawnablesInLevel(Level level)
	{
		var list = new List<DynamicSpawnable>();

		list.Add(new DynamicSpawnable() { name = "RandomSections", spawnables = level.RandomSections.Select(s => s as SpawnableObject).ToList() });
		list.Add(new DynamicSpawnable() { name = "SpecialSections", spawnables = level.SpecialSections.Select(s => s as SpawnableObject).ToList() });
		list.Add(new DynamicSpawnable() { name = "Environments", spawnables = level.Environments.Select(s => s as SpawnableObject).ToList() });

		return list;
	}
	
	private List<Section> GetDynamicSections(Level level)
	{
		var sections = new List<Section>();
		level.RandomSections.ForEach(s => sections.Add(s));
		level.SpecialSections.ForEach(s => sections.Add(s));
		
		return sections;
	}
	
	/// <summary>
	/// Init gets each spawnable's own group transform under SpawnStructure/Levels/&lt;level&gt;.
	/// Reset runs after Buffer so the objects just fetched are deactivated again.
	/// </summary>
	private void Awake()
	{
		spawnStructure = new GameObject("SpawnStructure");
		
		var levelsToRemove = new List<int>();
		var levelsRoot = new GameObject("Levels").transform;
		levelsRoot.parent = spawnStructure.transform;
		
		for (int i = 0; i < levelDb.levels.Count; i++)
		{	
			var level = new GameObject(levelDb.levels[i].Name);
			level.transform.parent = levelsRoot;

			GetStaticSectionsInLevel(levelDb.levels[i]).ForEach(s =>
			{
				var section = new GameObject(s.Name);
				section.transform.parent = level.transform;
				s.Init(section.transform);
			});

			GetDynamicSpawnablesInLevel(levelDb.levels[i]).ForEach(s =>
			{
				var spawnableGo = new GameObject(s.name);
				spawnableGo.transform.parent = level.transform;
				s.spawnables.ForEach(sp => sp.Init(spawnableGo.transform));
			});	
		}
		
		levelsToRemove.ForEach(i => levelDb.levels.RemoveAt(i));

		etcDb.InitAll(spawnStructure.transform);
		
		Buffer();
		Reset();
	}

	/// <summary>
	/// Pre-fetches ten each of three named extras, one of every obstacle, ten standard sections and
	/// one of each random section and environment, all from the first level only.
	/// </summary>
	public void Buffer()
	{
		etcDb.etc.Items.ForEach(item =>
		{
			switch (item.Name)
			{
				case "Effect_WoodBreak":
				case "00-Coin":
				case "CFXM2_PickupStar":
					for (int i = 0; i < 10; i++)
					{
						item.GetGameObject();
					}
					break;
			}
		});

		etcDb.obstacles.Items.ForEach(o => o.GetGameObject());

		var level = levelDb.levels[0];
		for (int i = 0; i < 10; i++)
		{
			level._Standard.GetGameObject();
		}
		
		level.RandomSections.ForEach(r => r.GetGameObject());
		level.Environments.ForEach(e => e.GetGameObject());
	}
	
	public void SpawnWoodBreak( Transform tran )
	{
		SpawnUtils.SetPosition(etcDb.GetEtc("Effect_WoodBreak").GetGameObject(), tran.position);
	}

	/// <summary>
	/// Drops 3 or 4 pickups, since the int Random.Range excludes 5. The rare roll compares 10 +
	/// luck against 1 to 99, so with luck 0 it wins on 1 to 9 and adds 3 pickups and chapter times
	/// 300 score. Returns percentOnCD / (energyCost * 0.9^level * 0.01), so energyCost 100 at level
	/// 0 gives 0.017.
	/// </summary>
	public float SpawnCoins( Transform tran, int luck)
	{
		var count = Random.Range(3, 5);
		var chance = 10;
		
		var isRare = (chance + luck) > Random.Range(1, 100);

		float percentOnCD;

		if (isRare)
		{
			percentOnCD = 0.045f;

			count += 3;

			Singleton<GameplayManager>.Instance.AddScore((Singleton<GameplayManager>.Instance.chapter.ChapterNumber)*300);
		}
		else
		{
			percentOnCD = 0.017f;
		}

		for (int i = 0; i < count; i++)
		{
			// The float roll spans 2 to 6 + CoinMultiplier, so gems need a multiplier above 0.
			// With 4, above 8 is red, 7 to 8 purple, 6 to 7 green, and lower a coin.
			var type = Random.Range(2.0f, 6.0f + Singleton<GameplayManager>.Instance.CoinMultiplier);
            if (type > 8)
            {
                SpawnUtils.SetPosition(Singleton<SpawnManager>.Instance.etcDb.GetEtc("03-RedGem").GetGameObject(), tran.position);
            }
            else if (type > 7)
            {
                SpawnUtils.SetPosition(Singleton<SpawnManager>.Instance.etcDb.GetEtc("01-PurpleGem").GetGameObject(), tran.position);
            }
            else if (type > 6)
            {
                SpawnUtils.SetPosition(Singleton<SpawnManager>.Instance.etcDb.GetEtc("02-GreenGem").GetGameObject(), tran.position);
            }
            else
            {
                SpawnUtils.SetPosition(Singleton<SpawnManager>.Instance.etcDb.GetEtc("00-Coin").GetGameObject(), tran.position);
            }
		}


        return percentOnCD / ((Singleton<Player>.Instance.specialAttack.energyCost) * Mathf.Pow(0.9f, (Singleton<Player>.Instance.specialAttack.level)) * .01f);
	}
	
	/// <summary>
	/// A null latestSection is swallowed, leaving disp zero. With standardDisplacement (0,0,5) and
	/// a latest Displacement of (0,0,20), latestPosition becomes (0,0,-25).
	/// </summary>
	public void Reset()
	{
		etcDb.DeactivateAll();
		Vector3 disp = Vector3.zero;
		try
		{
			if (latestSection.Displacement != Vector3.zero)
			{
				disp = latestSection.Displacement;
			}
		}
		catch (Exception)
		{
			
		}
		if (OptionsPrefs.PlayedTutorial == 0)
		{
			tutorialArea.resetTutorial();
			tutorialUI.SetActive(true);
		}
		else
		{
			tutorialUI.SetActive(false);
		}
		DeactivateAll();
		latestPosition = Vector3.zero - standardDisplacement - disp;
        lastWasRotatedRight = false;
	}
	
	/// <summary>
	/// Null for a null object or no match; SingleOrDefault throws if two dynamic sections share an
	/// Original.
	/// </summary>
	private Section GetSectionFromGameObject(GameObject go)
	{
		if (go == null)
		{
			return null;
		}

		return GetDynamicSections(currentLevel).SingleOrDefault(s => s.Original == go);
	}

	public void Spawn (SectionType type, ObstacleType obstacleType = ObstacleType.None)
	{
		// DecideSection must run first, because it sets rotateAsLast and spawnOb, which
		// DecideRotation and the obstacle check then read.
		var section = DecideSection(type);
		var rotation = DecideRotation(section, type == SectionType.Start);
		
		bool rotateSection = false;
		switch (rotation)
		{
			case SectionRotation.Random:
                // Int 0 to 9, so 6 to 9 rotate: 4 chances in 10.
                if (Random.Range(0, 10) > 5)
                {
                    rotateSection = true;
                }
				break;
			case SectionRotation.AsLast:
				if (lastWasRotatedRight)
				{
                    rotateSection = true;
				}
				break;
			case SectionRotation.DoNotRotate: break;
		}

		Vector3 rot;
		GameObject thisSection;
		
		if (rotateSection)
		{
			rot = new Vector3(0.0f, 180.0f, 0.0f);
			// The UseWhenRotated replacement is used only when it is set and has an Original.
			if (section.UseWhenRotated.section == null || section.UseWhenRotated.section.Original == null)
			{
                thisSection = section.GetGameObject();
			}
			else
			{
				thisSection = section.UseWhenRotated.section.GetGameObject();
			}

			thisSection = SpawnUtils.SetPosition(thisSection, latestPosition, standardDisplacement, latestSection.Displacement + new Vector3(0.0f, 0.0f, section.Displacement.z));
		}
		else
		{
			rot = new Vector3(0.0f, 0.0f, 0.0f);

            thisSection = section.GetGameObject();
			
			thisSection = SpawnUtils.SetPosition(thisSection, latestPosition, standardDisplacement, latestSection.Displacement);
		}

		thisSection.transform.localEulerAngles = rot;
		thisSection.GetComponent<Deactivator>().delay = section.Displacement.z;

		if (section.UsesRandomEnvironment)
		{
			var env = currentLevel.Environments.GetRandom();
			var go = SpawnUtils.SetPosition(env.GetGameObject(), thisSection.transform.position);
			latestEnvironment = env;
			if (env.CanRotate)
			{
				// Same 4 in 10 roll, but a hit leaves the environment unturned, so 180 degrees is
				// the 6 in 10 case.
				if (Random.Range(0, 10) > 5)
				{
					go.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
				}
				else
				{
					go.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
				}
			}
			else
			{
				go.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
			}
		}

		if (obstacleType != ObstacleType.None && spawnOb)
		{
			SpawnUtils.SetPosition(etcDb.obstacles.Items.GetRandom().GetGameObject(), thisSection.transform.position);
		}


		lastWasRotatedRight = rotateSection;



		if (type == SectionType.Start)
		{


			// chance is 0 to 999. At PlayerScore 50000 the base is 0.5, so rare is about 0.001 and
			// normal about 2.3. Below 25000 the base is negative: rare clamps to 0, and normal
			// stays negative under the odd power.
			var chance = Random.Range(0, 1000);

			float rare = Mathf.Pow(Mathf.Max(0, 1 - 25000.0f/Singleton<GameplayManager>.Instance.PlayerScore), 20) * 1000.0f;
			float normal = Mathf.Pow((1 - 25000.0f/Singleton<GameplayManager>.Instance.PlayerScore), 9)*1200.0f;

			if (rare > chance && Singleton<GameplayManager>.Instance.chapter.ChapterNumber > 2
			    && !Singleton<GameplayManager>.Instance.GotRareChestThisRun)
			{
				// All chests sit 15 units behind the section along z.
				SpawnUtils.SetPosition(etcDb.GetEtc("Rare Chest").GetGameObject(), thisSection.transform.position + new Vector3(0.0f, 0.0f, -15));
			}
			else if ((normal > chance && Singleton<GameplayManager>.Instance.chapter.ChapterNumber > 1) ||
			         Singleton<GameplayManager>.Instance.chapter.ChapterNumber>3)
			{
				// Chapters above 3 always get at least this chest once the rare check fails. Any
				// chapter above 0 reaches the iron chest, so the rusty one needs a chapter not
				// above 0 and chance up to 500.
				SpawnUtils.SetPosition(etcDb.GetEtc("Normal Chest").GetGameObject(), thisSection.transform.position + new Vector3(0.0f, 0.0f, -15));
			}
			else if (chance > 500 || Singleton<GameplayManager>.Instance.chapter.ChapterNumber > 0)
			{
				SpawnUtils.SetPosition(etcDb.GetEtc("Iron Chest").GetGameObject(), thisSection.transform.position + new Vector3(0.0f, 0.0f, -15));
			}
			else
			{
				SpawnUtils.SetPosition(etcDb.GetEtc("Rusty Chest").GetGameObject(), thisSection.transform.position + new Vector3(0.0f, 0.0f, -15));
			}

		}


		// A rotated section has its Displacement subtracted, offsetting the extra Displacement.z
		// given to its placement.
		latestPosition = thisSection.transform.position;
		if (rotateSection)
		{
			latestPosition -= section.Displacement;
        }
		latestSection = section;
		Singleton<Player>.Instance.SetRunSpeed();
	}

    private class DynamicSpawnable
    {
        public string name;
        public List<SpawnableObject> spawnables;
    }

    private enum SectionRotation
    {
        DoNotRotate,
        Random,
        AsLast
    }

    /// <summary>
    /// While rotateAsLast is set, chained sections follow the previous rotation whatever their own
    /// CanRotate.
    /// </summary>
    private SectionRotation DecideRotation(Section section, bool startSection)
    {
        SectionRotation rot;

        if (rotateAsLast)
        {
            rot = SectionRotation.AsLast;
        }
        else if (section.CanRotate)
        {
            rot = SectionRotation.Random;
        }
        else
        {
            rot = SectionRotation.DoNotRotate;
        }

        return rot;
    }

	private Environment DecideEnvironment(Section section)
	{
		if (section.UsesRandomEnvironment)
		{
			return currentLevel.Environments.Where(e => e != latestEnvironment).ToList().GetRandom();
		}
		return null;
	}

    private int nextSectionCount = 0;

	/// <summary>
	/// With NextSections on the previous section and a type other than Start, EndAny takes entry 0
	/// and other types take random entries. After 10 random picks, the next such call takes entry 0
	/// and resets the count. Otherwise the type picks a fixed section, or a random one for any
	/// other type.
	/// </summary>
	private Section DecideSection(SectionType type)
	{
		Section section;
        

        if (latestSection == null)
        {
            Debug.Log("Error with sections");
        }

        if (latestSection.NextSections.Count > 0 && type != SectionType.Start)
        {
            if (type == SectionType.EndAny)
            {
                section = latestSection.NextSections[0].section;
            }
            else if (nextSectionCount < nextSectionLimit)
            {
               section = latestSection.NextSections.GetRandom().section;
               nextSectionCount++;
            }
            else
            {
                section = latestSection.NextSections[0].section;
                nextSectionCount = 0;
            }
            
            
            //due to the way entries are ordered (if there are more than 1) they need to have the same rotation requirements at the same index!
			rotateAsLast = true;
        }
        else //random mashup section, or standard section to slide to end.
        {
			switch (type)
			{
				case SectionType.End:
					section = currentLevel._End;
					break;
				case SectionType.Slide:
					section = currentLevel._Slide;
				    break;
				case SectionType.Standard:
				case SectionType.EndAny:
				case SectionType.Start:
					section = currentLevel._Standard;
					break;
				default:
					// Random sections except the one just placed, plus the slide section.
					var list = currentLevel.RandomSections.Where(s => s != latestSection).ToList();
					list.Add(currentLevel._Slide);
					if(list==null || list.Count() < 1)
					{
						section = (currentLevel._Standard);
					}else{
                    section = list.GetRandom();
					}
					break;
			}
			
            if (section == currentLevel._Standard)
            {
                spawnOb = true;
            }
            else
            {
                spawnOb = false;
            }

            rotateAsLast = false;
        }

		return section;
	}
	
	
	
	public int NumberOfLevels
	{
		get { return levelDb.levels.Count(); }
	}
	
	/// <summary>
	/// latestSection is seeded only on the first call, so Spawn has a previous section, and later
	/// calls keep the current chain.
	/// </summary>
	public void ChangeToLevel(int level)
	{
		currentLevel = levelDb.levels[level];
		
		if (latestSection == null)
		{
			latestSection = currentLevel._Standard;
		}
	}
	
	public bool IsTimeToSpawn(float playerPosition)
	{
		return playerPosition > latestPosition.z - spawnTriggerDistance;
	}

	public Level GetCurrentLevel()
	{
		return currentLevel;
	}
	public List<Level> GetLevels()
	{
		return levelDb.levels;
	}

	public void tutorialSetActive(bool active)
	{
		tutorialArea.gameObject.SetActive(active);
	}
}
