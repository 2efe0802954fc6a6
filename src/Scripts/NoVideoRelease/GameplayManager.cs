/*
 * Runs one endless run from start to game over. Begin resets the other managers, reads luck and
 * range from the current hammer and opens chapter 0. Each frame while running, Update asks
 * SpawnManager whether the player's z position calls for a new section, and Spawn picks that
 * section from the current Chapter's counters. Score, coins and the attack meter build up through
 * UpdateHUD, AddScore, AddCoin and coin spawns, and all three go to the HUD every frame. When a
 * chapter's free sections run out, an End section is spawned and NewChapter opens the next
 * chapter, cycling through SpawnManager's levels. GameOver hands the run's chests, coins and stats
 * to the stores and shows the game-over window.
 */
using UnityEngine;
using Dallevex.NGUIExtensions;
using System.Collections.Generic;
using System.Linq;
using HammerQuest;
using Dallevex.Generic;

public class GameplayManager : Singleton<GameplayManager> {
    
    public int levelLength = 120;                   //length of level in seconds
    public int freeLength = 10;                     //min length of a free section

    public float colorTransitionSpeed = 1f;

    /// <summary>
    /// Countdown used by Spawn: a Random section may only appear once this has fallen below 1. Any
    /// spawn branch that does not set it resets it to 3.
    /// </summary>
    private int randomCount = 3;
    
    public int CoinMultiplier = 1;

    /// <summary>
    /// Difficulty offset, set to 2.7 by Begin and lowered at each completed chapter; lower values
    /// make Random and crate sections likelier in Spawn.
    /// </summary>
    public float chapterDiff = 3.2f;

    // Bad code to protect our ints from being hacked
    private int key;
    /// <summary>
    /// Holds the score XORed with key; the getter XORs again to recover it, since x ^ k ^ k == x.
    /// Awake draws the key before Start's Reset first writes these values.
    /// </summary>
    private int _playerScore;
    public int PlayerScore {
        get {
            return _playerScore ^ key;
        }
        set {
            _playerScore = value ^ key;
        }
    }

    private int _coins;
    public int Coins {
        get {
            return _coins ^ key;
        }
        set {
            _coins = value ^ key;
        }
    }

	
	/// <summary>
	/// True if any chest collected since the last Reset is Rare.
	/// </summary>
	public bool GotRareChestThisRun {
		get {
			return chests.Any(c => c == ChestType.Rare);
		}
	}
	
	public bool IsRunning { get; private set; }
    /// <summary>
    /// The meter counts as full at 1 or more; ResetAttack empties it.
    /// </summary>
    public bool CanAttack { get { return meterValue >= 1; } }

    public MAWindowHUD hud;
	public MAWindowGameOver gameOver;
	public MAWindowPause pauseWindow;
	public ParticleSystem chapter3Snow;
	public List<ChestType> chests;
	
	public AudioListener audioListener;
    public GameObject skyBox1;
    public GameObject skyBox2;
    public bool previousFree;
    public bool doubleFree;
	
	public Chapter chapter;
    private float meterValue;
    /// <summary>
    /// Player z at the previous HUD update; it is the base for distance scoring and is reported as
    /// the run distance at game over.
    /// </summary>
    private float lastPosition;
    /// <summary>
    /// Fraction of a point carried between frames so that small per-frame gains are not lost to
    /// truncation.
    /// </summary>
    private float scoreRest;

    private Transition<Color> fogAndBgTransition;
    private Transition<Color> ambientTransition;
    private Transition<Vector2> curvedOffsetTransition;

    public Transition<float> bloodOverlayTransition;
    private int luck;
    private int range;

    public Light shadowLight;
    public Camera mainCamera;

    private void Awake() {
        // Random.Range with int arguments excludes the upper bound, so the key is always
        // non-negative.
        key = Random.Range(0, int.MaxValue);
        InitGenericTransitionObjects();
		chests = new List<ChestType>();
    }

    private void Start() {
        Reset();
    }

    private void Update() {
        if (IsRunning) {
            if (SpawnManager.Instance.IsTimeToSpawn(Player.Instance.transform.position.z))
                Spawn();

            UpdateHUD();
			
			// Music runs only while time moves and the player is neither dead nor attacking;
			// pausing or either state stops it.
			if(Time.timeScale != 0 && Player.Instance.charState != Player.CharState.DEAD && Player.Instance.charState != Player.CharState.ATTACK){
				if(!SoundManager.Instance.musicSource.isPlaying){
					SoundManager.Instance.musicSource.Play();	
				}
			}else{
				SoundManager.Instance.musicSource.Stop();	
			}
		}
    }

    public void Reset() {

		MainManager.Instance.SetTimeScale(1f);
		chests.Clear();
        // Rebuilt on each Reset, starting from level 1's colours and writing fog, skybox
        // background and ambient light as they change.
        fogAndBgTransition = new Transition<Color>(SpawnManager.Instance.levelDb.levels[1].FogAndBackgroundColor, Color.Lerp, colorTransitionSpeed, c => { RenderSettings.fogColor = c; CameraManager.Instance.skyboxCamera.GetComponent<Camera>().backgroundColor = c; });
        ambientTransition = new Transition<Color>(SpawnManager.Instance.levelDb.levels[1].AmbientColor, Color.Lerp, colorTransitionSpeed, c => { RenderSettings.ambientLight = c; });

        Player.Instance.Reset();
        CameraManager.Instance.Reset();
        SpawnManager.Instance.Reset();
        IsRunning = false;

		skyBox2.SetActive(false);
        skyBox1.SetActive (true);
        if (OptionsPrefs.PlayedTutorial == 0)
        {
            SpawnManager.Instance.tutorialSetActive(true);
        }
        else
        {
            SpawnManager.Instance.tutorialSetActive(false); 
        }
		chapter3Snow.emissionRate = 70;

        chapter = null;
		PlayerScore = 0;
        bloodOverlayTransition.current = 0f;
        hud.HideAnnotations();
		Coins = 0;

        setSound(OptionsPrefs.SoundEnabled);
        
    }
    
	/// <summary>
	/// Reset sets chapter to null, so the NewChapter call below starts at chapter 0. Values set
	/// after it override the Reset defaults for this run.
	/// </summary>
	public void Begin() {
		Reset();
        
        Player.Instance.Begin();
		hud.SetSpecialPortrait();
		NewChapter();

        CoinMultiplier = 1;
        chapterDiff = 2.7f;
        
        lastPosition = Player.Instance.transform.position.z;
        scoreRest = 0;
	meterValue = 0;
        IsRunning = true;

        ArmoryDbWeapon hammer = ArmoryPrefs.Instance.GetCurrentHammer();
        luck = hammer.luck;
        range = hammer.range;
        // Higher armor shortens the blood overlay fade, e.g. 2 armor points give 4 seconds.
        bloodOverlayTransition.time = 6f - Player.Instance.armorPoints;
        Player.Instance.SetRange(range);
}

	public void ResetAttack(){
        meterValue = 0;
    }
    
    public void AddSpecialEnergy(float energy) {
        meterValue += energy;
    }

    public void AddCoin(int value) {
        Coins += value;
        SoundManager.Instance.PlayCoinSound();
    }

    public void AddScore(int value) {
        PlayerScore += value;
    }
    
    private void InitGenericTransitionObjects() {
        fogAndBgTransition = new Transition<Color>(Color.white, Color.Lerp, colorTransitionSpeed, c => { RenderSettings.fogColor = c; CameraManager.Instance.skyboxCamera.GetComponent<Camera>().backgroundColor = c; });
        ambientTransition = new Transition<Color>(Color.white, Color.Lerp, colorTransitionSpeed, c => { RenderSettings.ambientLight = c; });
        curvedOffsetTransition = new Transition<Vector2>(Vector2.zero, Vector2.Lerp, colorTransitionSpeed, c => { CurvedShaderController.Instance.Offset = c; });
        // When the blood overlay transition finishes, a HURT player returns to ALIVE.
        bloodOverlayTransition = new Transition<float>(0f, Mathf.Lerp, 6f, b => { hud.SetBloodOverlay(b); }, () => { if (Player.Instance.charState == Player.CharState.HURT) Player.Instance.charState = Player.CharState.ALIVE; });
    }
    
	public void ChapterCompleted(){
		string newLevelName = "Chapter";
		// The chapter number modulo 6 picks the title, snow rate and skybox fades, e.g. chapter 7
		// gives 1, "The Highlands", shown as chapter 8.
		switch(chapter.ChapterNumber % 6) {
			case 0: 
				newLevelName = "Canal District";
				chapter3Snow.emissionRate = 70;
                ActiveAnimation.Play(skyBox1.animation, "SkyBoxFadeIn", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
				break;
			case 1:
				newLevelName = "The Highlands";
				chapter3Snow.emissionRate = 40;
				break;
            case 2:
                newLevelName = "Dwarven Mines";
			    chapter3Snow.emissionRate = 0;
                ActiveAnimation.Play(skyBox1.animation, "SkyBoxFadeIn", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterReverse);
                break;
			case 3:
				newLevelName = "Frozen Pass";
				chapter3Snow.emissionRate = 250;
				break;
			case 4:
				newLevelName = "Haunted Keep";
				chapter3Snow.emissionRate = 150;
                skyBox2.animation["SkyBoxFadeIn"].speed = 0.5f;
                ActiveAnimation.Play(skyBox2.animation, "SkyBoxFadeIn", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
				break;
			case 5:
				newLevelName = "Treasure Vault";
				chapter3Snow.emissionRate = 0;
                skyBox2.animation["SkyBoxFadeIn"].speed= 2f;
                ActiveAnimation.Play(skyBox2.animation, "SkyBoxFadeIn", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);
				break;
		}
        
		
        hud.ShowChapter(newLevelName, chapter.ChapterNumber + 1);
		//changing chapter stuff
        CoinMultiplier++;
		// The difficulty offset falls fastest in early chapters: from 2.7 it reaches 1.1 after
		// chapter 0 and -3.7 after chapter 3.
		if(chapter.ChapterNumber < 4){
			chapterDiff -= 1.6f;
		}else if(chapter.ChapterNumber < 8){
			chapterDiff -= 1.5f;
		}else{
			chapterDiff -= 0.5f;
		}
		
        // Colours and the curve offset move gradually toward the values of SpawnManager's current
        // level.
        fogAndBgTransition.TransitionTo(SpawnManager.Instance.GetCurrentLevel().FogAndBackgroundColor);
        ambientTransition.TransitionTo(SpawnManager.Instance.GetCurrentLevel().AmbientColor);		
        curvedOffsetTransition.TransitionTo(SpawnManager.Instance.GetCurrentLevel().CurvedOffset);
	}
	
    public void HitBreakableObstacle(GameObject go) {
		SpawnSpecial(go.transform);
        // The bonus grows with the chapter, e.g. chapter 4 gives 300 + 50 * 8 = 700.
        PlayerScore += (int)(300+50*Mathf.Pow(chapter.ChapterNumber, 1.5f));

        go.SetActive(false);
    }

	public void SpawnSpecial(Transform tran){
		SpawnManager.Instance.SpawnWoodBreak(tran);
		// Coins spawned here with the hammer's luck also add to the attack meter.
		meterValue += SpawnManager.Instance.SpawnCoins(tran, luck);
	}

    private void UpdateHUD() {
        // each meter scores as one physics step at the run speed would, whatever the frame rate; a part of a point waits for the next frame
        float step = Player.Instance.movementSpeed.runSpeed * Time.fixedDeltaTime;
        // Only z distance counts. With runSpeed 10 and fixedDeltaTime 0.02, step is 0.2, and
        // (4.4)^1.54 / 0.2 ≈ 49 points per unit moved.
        scoreRest += Vector3.Distance(new Vector3(0f, 0f, Player.Instance.transform.position.z), new Vector3(0f, 0f, lastPosition)) * Mathf.Pow(step*22, 1.54f) / step;
        // A frame adding 4.9 scores 4 and keeps 0.9 in scoreRest.
        PlayerScore += (int)scoreRest;
        scoreRest -= (int)scoreRest;
        lastPosition = Player.Instance.transform.position.z;
        hud.SetScore(PlayerScore);
        hud.SetMeterValue(meterValue);
        hud.SetCoins(Coins);
    }
    
    private void Spawn() {
        int nextRandom = 3;

        // While the tutorial has not been played, nothing spawns before z 290; latestPosition is
        // pushed to z 385 instead.
        if (Player.Instance.transform.position.z < 290 && OptionsPrefs.PlayedTutorial == 0){      //tutorial
            SpawnManager.Instance.latestPosition = new Vector3(0,0,385);
        }
		else if(chapter.ChapterState == ChapterState.Free){
            if (chapter.FreeSpawned < chapter.FreeToSpawn) {
                SpawnManager.Instance.Spawn(SectionType.Standard, ObstacleType.None);
                chapter.AddOneToFreesSpawned();
            } else {
                SpawnManager.Instance.Spawn(SectionType.End, ObstacleType.None);
                NewChapter();
            }
        }else if (chapter.SectionsSpawned >= chapter.SectionsToSpawn) {
            SpawnManager.Instance.Spawn(SectionType.Standard, ObstacleType.None);
            chapter.ChapterState = ChapterState.Free;
        } else {
          // Pattern: a Start section, then plain sections up to index 3, and an EndAny as the last
          // one; after that, two plain sections follow each section that reset previousFree.
          if(chapter.SectionsSpawned == 0){
            SpawnManager.Instance.Spawn(SectionType.Start, ObstacleType.None);
          }else if(chapter.SectionsSpawned < 4){
			SpawnManager.Instance.Spawn(SectionType.Standard, ObstacleType.None);
		  }else if(chapter.SectionsSpawned + 1 == chapter.SectionsToSpawn){
		    SpawnManager.Instance.Spawn(SectionType.EndAny, ObstacleType.None);
            }else if(!previousFree){
            SpawnManager.Instance.Spawn(SectionType.Standard, ObstacleType.None);
            nextRandom = randomCount;
            previousFree = true;
            doubleFree = false;
            }else if(!doubleFree){                                                   //free sections
            SpawnManager.Instance.Spawn(SectionType.Standard, ObstacleType.None);
            nextRandom = randomCount;
            doubleFree = true;
            }
            else if(randomCount < 1 && Random.Range(0, 10 + chapter.SectionsSpawned*chapter.SectionsSpawned*.0001f) > 5 + chapterDiff){
                SpawnManager.Instance.Spawn(SectionType.Random, ObstacleType.None); //random = 3
                previousFree = false;
            }
            else{
                // Crate chance with 100 sections and chapterDiff 1.1 is (10.4 - 7.55) / 10.4 ≈
                // 27%. An empty section leaves previousFree set, so no extra free pair follows it.
                if(Random.Range(0, 10 + chapter.SectionsSpawned*chapter.SectionsSpawned*.00004f) > 7 + chapterDiff*.5){
                    SpawnManager.Instance.Spawn(SectionType.Standard, ObstacleType.Crate);
                    previousFree = false;
                }else{
                    SpawnManager.Instance.Spawn(SectionType.Standard, ObstacleType.None);
                }
                nextRandom = randomCount - 1; //random--
            }
            chapter.AddOneToSectionsSpawned();
        }
        // Free and crate branches keep or lower the countdown; every other branch leaves
        // nextRandom at 3.
        randomCount = nextRandom;
    }
	
	public void AddChest(ChestType type) {
		var chestName = string.Empty;
		var chestColor = string.Empty;
		// Any type other than Rare, Normal or Iron is shown as Rusty with an empty colour string.
		if (type == ChestType.Rare) {
			chestName = "Treasure Chest";
			chestColor = "~~~";
		} else if (type == ChestType.Normal) {
			chestName = "Magic Chest";
			chestColor = "~~";
		} else if (type == ChestType.Iron) {
			chestName = "Iron Chest";
			chestColor = "~";
		} else {                                                                  
			chestName = "Rusty Chest";
			chestColor = string.Empty;
		}
		
		// The list is kept until Reset, for GotRareChestThisRun and GameOver.
		chests.Add(type);
		hud.ShowChestPickup(chestName, chestColor, type);
		SoundManager.Instance.PlayChestSound();
	}
    
    public void NewChapter() {
        int chapterNumber;
        // Only the first chapter of a run has a null predecessor, since Reset clears it.
        if (chapter != null) {
            chapterNumber = chapter.ChapterNumber + 1;
        } else {
            chapterNumber = 0;
            //Check Tut, show up at start
            if(OptionsPrefs.PlayedTutorial == 1)
            {
                hud.ShowChapter("Canal District", 1);

                ActiveAnimation.Play(skyBox1.animation, "SkyBoxFadeIn", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);

                

                fogAndBgTransition.TransitionTo(SpawnManager.Instance.GetLevels()[0].FogAndBackgroundColor);
                ambientTransition.TransitionTo(SpawnManager.Instance.GetLevels()[0].AmbientColor);
                curvedOffsetTransition.TransitionTo(SpawnManager.Instance.GetLevels()[0].CurvedOffset);
            }
        }
        // Levels wrap, e.g. with 6 levels chapter 7 uses level 1.
        SpawnManager.Instance.ChangeToLevel(chapterNumber % SpawnManager.Instance.NumberOfLevels);
        chapter = new Chapter(chapterNumber, levelLength, freeLength);
        hud.SetQuest("Quest");
        hud.SetQuestProgress(13, 37);
    }

    public void ToggleBloodOverlay() {
        // Its completion action set in InitGenericTransitionObjects returns a HURT player to
        // ALIVE.
        bloodOverlayTransition.TransitionTo(6f, 0f);
    }

	
	public void GameOver(){
        this.mainCamera.animation.CrossFade("CameraShake");

		// Each collected chest is stored once in the armory; the window gets the list after it is
		// shown.
		chests.ForEach(c => ArmoryPrefs.AddChest(c, 1));
		gameOver.SetGameInfo(PlayerScore,Coins,chapter.ChapterNumber,(int)lastPosition);
		WindowManager.Instance.Show(gameOver, () => { gameOver.SetChests(chests); });
		StorePrefs.AddCoins(Coins);
        StatsWebManager.GotStats(PlayerScore, chests.Count, (int)lastPosition);
	}
	
	public void Pause(){
		pauseWindow.SetGameInfo(PlayerScore,Coins);
	}
	
	public void setSound(int soundOn){
        // Only 1 turns sound on; any other value mutes all audio.
        if (soundOn == 1)
        {
            AudioListener.volume = 1;
        }
        else 
		{
            AudioListener.volume = 0;
		}
	}
	
	//graphics settings
    public void graphicsLevelSet(int level) {
        // Level 3 adds hard shadows and layer 11 to the culling mask; levels below 3 drop shadows
        // and cull only layer 11, replacing the whole mask; levels above 3 keep both.
        if (level == 3) {
            shadowLight.shadows = LightShadows.Hard;
            mainCamera.cullingMask |= 1 << 11;
        } else if (level < 3) {
            shadowLight.shadows = LightShadows.None;
            mainCamera.cullingMask = ~(1 << 11);
        }

        // Fog ends at the far clip plane in both cases, so geometry fades out before it is
        // clipped.
        if (level == 1) {
            mainCamera.camera.farClipPlane = 45.0f;
            RenderSettings.fogStartDistance = 35.0f;
            RenderSettings.fogEndDistance = 45.0f;
        } else {
            mainCamera.camera.farClipPlane = 60.0f;
		    RenderSettings.fogStartDistance = 45.0f;
    	    RenderSettings.fogEndDistance = 60.0f;
        }
	}
}
