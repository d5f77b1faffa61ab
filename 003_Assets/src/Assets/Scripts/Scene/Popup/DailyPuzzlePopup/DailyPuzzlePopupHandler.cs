/*
 * Lists five daily puzzle modes (easy, hard, rotate, normal and time attack), shows whether each
 * is locked or already cleared today, and starts play for the one clicked. InitData works out the
 * lock and clear state into the locked and cleared arrays, and SetBtn then paints the buttons from
 * them. A click bypasses the lock in cheat or editor builds, shows a notice when a mode is locked
 * or cleared, and otherwise picks today's level. It does this with a seeded shuffle indexed by the
 * day of the year, then switches to PlayScene.
 */
using UnityEngine;

#region Unused Namespaces
using System;
using System.Collections.Generic;
#endregion

using PriveLio.Diagnostics;

public class DailyPuzzlePopupHandler : MonoBehaviour, IPopupWnd
{
	#region Public Members
	public void DoDataExchange()
	{
	}
    public void OnEnterPopup(object param)
    {
		// Resets the analytics zone; ClickDaily and the time-attack handler set the real mode
		// before play.
		DailyClearPopupHandler.clearDailyPuzzleZone = "ETC";
		InitData ();
		SetBtn ();
		
		// Stores today's date under DailyNotiBadge each time the list is opened.
		PlayerPrefs.SetString ("DailyNotiBadge", System.DateTime.Now.ToString ("yyyy-MM-dd"));
		PlayerPrefs.Save ();
    }

    public void OnLeavePopup()
    {
    }
    #endregion

    #region Private Members
    /// <summary>
    /// Entries 0 to 4 map to easy, hard, rotate, normal and time attack. Easy is never locked, and
    /// the three star-gated modes compare the total star count with the Director's thresholds.
    /// </summary>
    void InitData()
	{
		// easy
		locked[0] = false;

		// hard
		locked[1] = DataContainer<Data.Root>.Data.StarCount() < SingletonMonoBehaviour<Director>.Instance.dailyHardUnlockCount;

		// rotate
		locked[2] = DataContainer<Data.Root>.Data.userdata.record.isRotateLocked;

		// normal
		locked[3] = DataContainer<Data.Root>.Data.StarCount() < SingletonMonoBehaviour<Director>.Instance.dailyNormalUnlockCount;

		// timeattack
		locked[4] = DataContainer<Data.Root>.Data.StarCount() < SingletonMonoBehaviour<Director>.Instance.timeattackUnlockCount;


		for (int i = 0; i < cleared.Length; i++)
		{
			SetData (i);
		}
	}
		
	void SetData(int index)
	{
		// Reads the date saved by DailyClearPopupHandler.SaveClearStatus under Daily1 to Daily5. A
		// missing key gives "NONE", so that mode counts as not cleared.
		string clearedDate = PlayerPrefs.GetString(string.Format("Daily{0}", index + 1), "NONE");
		
		if (clearedDate.Equals("NONE"))
		{
			cleared[index] = false;
		}
		else
		{
			// Both sides are whole dates, so a date saved yesterday gives Days 1 (not cleared),
			// and today's date gives 0 (cleared). A date later than today gives a negative value
			// and also counts as cleared.
			TimeSpan timeSpan = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")) - DateTime.Parse(clearedDate);
			
			if (timeSpan.Days > 0)
			{
				cleared[index] = false;
			}
			else
			{
				cleared[index] = true;
			}			
		}		
	}
	
	void SetBtn()
	{
		// All UI arrays are indexed by the five lock entries, so each needs at least five
		// elements.
		for (int i = 0; i < locked.Length; i++)
		{
			dailys[i].spriteName = locked[i] ? "btn_package_lock" : "btn_package_orange";
			clearbgs[i].spriteName = locked[i] ? "bg_package_locked_count" : "bg_package_orange_count";		
			lockedIcons[i].gameObject.SetActive(locked[i]);
			clearTexts[i].gameObject.SetActive( ! locked[i]);
			
			clearTexts[i].text = cleared[i] ? "1/1" : "0/1";
            clearTexts[i].Commit();

			descs[i].font = locked[i] ? greyFont : orangeFont;
			
			// A locked mode shows the lock icon, a cleared one shows the crown, and only a mode
			// that is both unlocked and not yet cleared shows the gift icon and the shine.
			icons[i].spriteName = locked[i] ? "icon_locked" : (cleared[i] ? "icon_crown" : "icon_gift");
			
			shines[i].gameObject.SetActive( ! locked[i] && ! cleared[i]);			
		}		
	}

	private void OnClickClose()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("DailyPuzzlePopup");
    }
	
	private void OnClickDaily1()
    {
		ClickDaily(locked[0], cleared[0], "LOCKED", "Daily1", 0, "easy");
    }

    private void OnClickDaily2()
    {
		ClickDaily(locked[1], cleared[1], "LOCKED_HARD", "Daily2", 1, "hard");
	}

    private void OnClickDaily3()
    {
		ClickDaily(locked[2], cleared[2], "LOCKED_ROTATE", "Daily3", 2, "rotate");
	}

    private void OnClickDaily4()
    {
		ClickDaily(locked[3], cleared[3], "LOCKED_NORMAL", "Daily4", 3, "normal");
	}
	
	private void HandleOnClickTimeAttackMode()
	{
		BMSoundHelper.Play("se_btnclick");

		// This clears the stored lock flag itself, so it stays unlocked for the rest of this
		// popup's life.
		if(PriveLio.Profile.IsEnableCheat || DefineHelper.IsEditor)
			locked [4] = false;
		
		if (locked [4])
		{
			Scene.ShowPopup ("DailyAssertPopup", "LOCKED_TIMEATTACK");
			return;
		}
		
		if (cleared [4])
		{
			Scene.ShowPopup ("DailyAssertPopup", "CLEARED");
			return;
		}
		
		DailyClearPopupHandler.clearDailyPuzzleZone = "timeattack";
		
		float maxLimitTime = 180f;
		List<Tuple<Data.Package, Data.Level>> levelList;
		
		SetTimeAttackData (out maxLimitTime, out levelList);
		
		// Time attack needs exactly TIME_ATTACK_LEVEL_COUNT stages; the first stage becomes the
		// current level and the full list goes to PlayScene.
		Debugger.Assert (levelList != null && levelList.Count > 0 && maxLimitTime > 0 && levelList.Count == TIME_ATTACK_LEVEL_COUNT, "invalid timeattack package data");
		
		Tuple<Data.Package, Data.Level> firstStage = levelList [0];	
		DataContainer<Data.Root>.Data.currentPackage = firstStage.Item1;
		DataContainer<Data.Root>.Data.currentLevel = firstStage.Item2;
		
		Scene.ClosePopup("DailyPuzzlePopup");
		Scene.ChangeTo("PlayScene", new PlaySceneHandler.PlaySceneParameter { isDaily = true, isTimeAttack = true, limitTime = maxLimitTime, levelList = levelList });
	}
	
	void SetTimeAttackData (out float time, out List<Tuple<Data.Package, Data.Level>> list)
	{
		time = 180f;
		list = new List<Tuple<Data.Package, Data.Level>> ();
		Data.Package[] rawDataPackList = DataContainer<Data.Root>.Data.multipackages;
		
		for (int i = 0; i < TIME_ATTACK_LEVEL_COUNT; i++) 
		{
			// Stage n comes from the package named multiround{n}, found by comparing trimmed
			// names.
			string packageName = string.Format (TIME_ATTACK_PACKAGE_FORMAT, i + 1);
			
			Data.Package timeAttackPackage = Array.Find (rawDataPackList, 
				(Data.Package package) => { return package.name.Trim ().Equals (packageName); });
			
			Debugger.Assert (timeAttackPackage != null , "failed finding time attack package. package name : " + packageName);
			
			Data.Level stageLevel = this.PickTimeAttackLevel (timeAttackPackage);
			
			Debugger.Assert (stageLevel != null, "failed finding time attack level.");
			
			list.Add (new Tuple<Data.Package, Data.Level> (timeAttackPackage, stageLevel));
		}
	}

	/// <summary>
	/// randomSeed is the mode's index, so each mode has its own fixed permutation and the same date
	/// always gives the same level.
	/// </summary>
	void ClickDaily(bool isLocked, bool isCleared, string popupParam, string packageName, int randomSeed, string logEventParameter)
	{
		BMSoundHelper.Play("se_btnclick");

		if(PriveLio.Profile.IsEnableCheat || DefineHelper.IsEditor)
			isLocked = false;
			
		if (isLocked)
		{
			Scene.ShowPopup ("DailyAssertPopup", popupParam);
			return;
		}
		
		if (isCleared)
		{
			Scene.ShowPopup ("DailyAssertPopup", "CLEARED");
			return;
		}
		
		DailyClearPopupHandler.clearDailyPuzzleZone = logEventParameter;
		
		int packageIndex = Array.FindIndex (DataContainer<Data.Root>.Data.packages, 
			(Data.Package item) => { return item.name.Trim().Equals(packageName.Trim()); });
		
		Debugger.Assert (packageIndex >= 0, "Daily Puzzle package error. packName : " + packageName);
		// If no package matches, the assertion reports it and play falls back to the first
		// package.
		packageIndex = packageIndex >= 0 ? packageIndex : 0;
		
		DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[packageIndex];
		
		System.Random rand = new System.Random(randomSeed);
		List<int> randomIndexList = new List<int> ();
	
		for (int i = 0; i < 366; i++)
		{
			randomIndexList.Add (i);
		}
		
		randomIndexList = ShuppleList (rand, randomIndexList);
		
		// DayOfYear runs from 1 to 366, so the index covers all 366 shuffled values. The chosen
		// value, anywhere from 0 to 365, is used directly as a level index, so the package needs
		// that many levels.
		DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[randomIndexList[DateTime.Today.DayOfYear - 1]];
		
		Scene.ClosePopup("DailyPuzzlePopup");
		Scene.ChangeTo("PlayScene", new PlaySceneHandler.PlaySceneParameter{isDaily=true, isTimeAttack=false});
	}
	
	Data.Level PickTimeAttackLevel(Data.Package timeAttackPackage)
	{
		// The fixed seed 4 gives every time-attack package the same daily index before the modulo.
		// For example, value 200 in a 50-level package gives level 0.
		int fixedSeed = 4;
		
		System.Random rand = new System.Random(fixedSeed);
			
		List<int> randomIndexList = new List<int> ();
			
		for (int i = 0; i < 366; i++)
		{
			randomIndexList.Add (i);
		}
		
		randomIndexList = ShuppleList (rand, randomIndexList);
		
		int dailyPuzzleIndex = DateTime.Today.DayOfYear - 1;
		
		int randomIndex = randomIndexList [dailyPuzzleIndex];
		
		randomIndex %= timeAttackPackage.levels.Length;
		
		return timeAttackPackage.levels [randomIndex];
	}
	
	/// <summary>
	/// Same draw-and-remove shuffle as in DailyClearPopupHandler, but with the given seeded
	/// generator so the order repeats across runs. The input list is emptied.
	/// </summary>
	List<T> ShuppleList<T> (System.Random random, List<T> suppleTarget)
	{
		List<T> suppledList = new List<T> ();
		
		while (suppleTarget.Count > 0)
		{
			int index = random.Next (0, suppleTarget.Count);
			suppledList.Add (suppleTarget[index]);
			suppleTarget.RemoveAt (index);
		}
		
		return suppledList;
	}

    private void OnEscape()
    {
        Scene.ClosePopup("DailyPuzzlePopup");
    }
    #endregion

    #region Public Variables
	public tk2dSprite[] dailys;
	public tk2dSprite[] icons;
	public tk2dSprite[] clearbgs;
	public tk2dTextMesh[] descs;
	public tk2dTextMesh[] clearTexts;
	public tk2dSprite[] shines;
	public tk2dSprite[] lockedIcons;
	public tk2dFontData orangeFont;
	public tk2dFontData greyFont;
	#endregion

	#region Private Variables
	[SerializeField]
    private tk2dCamera cam;
    [SerializeField]
    private GameObject curtain;
	
	private const string TIME_ATTACK_PACKAGE_FORMAT = "multiround{0}";
	public const int TIME_ATTACK_LEVEL_COUNT = 3;
	#endregion
	
	#region Static or Simple Properties
	/// <summary>
	/// Both arrays start fully locked and cleared and are overwritten by InitData on every entry.
	/// </summary>
	private bool[] locked = { true, true, true, true, true };
	private bool[] cleared = { true, true, true, true, true };
	#endregion
}
