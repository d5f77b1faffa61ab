/*
 * Shows the reward screen after a daily puzzle is cleared, in one of two layouts chosen by the
 * Zone passed to OnEnterPopup. In the normal layout the player picks one of three boxes. GetReward
 * draws a hint count of 1 to 3 and arranges the three values so the picked box holds it.
 * coSelectAnimation then opens every box, saves today's clear date and grants the hints. In the
 * time-attack layout the stage number is the hint count, and coShowRewardFromTimeAttack grants it
 * at once before animating. The static clearDailyPuzzleZone is set by DailyPuzzlePopupHandler
 * before play and is sent as the analytics zone.
 */
using UnityEngine;

#region Unused Namespaces
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

using Holoville.HOTween;
using PriveLio.Diagnostics;
using BMCommon;

public class DailyClearPopupHandler : MonoBehaviour, IPopupWnd
{
	#region Public Members
	public void DoDataExchange()
	{
	}
	/// <summary>
	/// Values are ordered so that any zone above NORMAL is a time-attack stage; TIMEATTACK_1 to
	/// TIMEATTACK_3 have integer values 1 to 3.
	/// </summary>
	public enum Zone
	{
		NORMAL = 0,
		TIMEATTACK_1,
		TIMEATTACK_2,
		TIMEATTACK_3,
	}
	
	
    public void OnEnterPopup(object param)
    {
        // The event uses the static zone string set when the daily puzzle was started, not the
        // param below, and is logged only once the Firebase check has finished.
        if (PriveLio.Platform.FinishedCheckFirebase)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("DailyPuzzleClear", new Firebase.Analytics.Parameter("zone", clearDailyPuzzleZone));
        }

		// param must be a boxed Zone (or its underlying int); any other type makes this cast
		// throw.
		Zone zone = (Zone)param;
		bool isTimeAttack = zone > Zone.NORMAL;

		objGeneralRoot.SetActive (!isTimeAttack);
		objTimeAttackRoot.SetActive (isTimeAttack);

		if (isTimeAttack)
		{
			// Maps the zone to a stage number of 1 to 3; the default of 1 covers the unreachable
			// case where no branch matches.
			int stageNumber = 1;

			switch (zone)
			{
			case Zone.TIMEATTACK_1: stageNumber = 1; break;
			case Zone.TIMEATTACK_2: stageNumber = 2; break;
			case Zone.TIMEATTACK_3: stageNumber = 3; break;
			}

			// 타임어택 클리어 보상 보여주기

			CommonAnimation.StartFadeInOutAnimation(clearstarbg_timeAttack, 1);
			CommonAnimation.StartFadeInOutAnimation(clearstarbg2_timeAttack, 1.2f);

			// The stage number doubles as the number of hints granted, so TIMEATTACK_3 gives 3.
			StartCoroutine (coShowRewardFromTimeAttack(stageNumber));
		}
		else
		{
			// Resets every element of the box layout to its pre-animation state, because this
			// popup object may be shown again after an earlier reveal left boxes hidden and items
			// moved.
			block.SetActive(false);

			// 패키지로 진입할 경우
			messageRoot.gameObject.transform.localScale = Vector3.one;
			title.gameObject.transform.localScale = Vector3.zero;
			itemRoot.gameObject.transform.localScale = Vector3.zero;
			messageRoot.gameObject.transform.localScale = Vector3.zero;
			shine.transform.localScale = Vector3.zero;
			btnRoot.gameObject.transform.localScale = Vector3.zero;
			// The ribbon starts with zero width and half height and is tweened to full size once
			// the reward is revealed.
			ribbon.gameObject.transform.localScale = new Vector3(0, 0.5f, 1);
			message1.gameObject.transform.localScale = Vector3.one;
			message2.gameObject.transform.localScale = Vector3.zero;

			// hints and items are indexed with the box count, so both arrays must be at least as
			// long as boxs.
			for (int i = 0; i < boxs.Length; i++)
			{
				boxs[i].gameObject.SetActive(true);
				hints[i].gameObject.SetActive(false);
				items[i].gameObject.transform.localScale = Vector3.one;
			}

			// Puts the three items back in a row 3.7 units apart, undoing the centring and
			// dropping done by coSelectAnimation.
			items[0].transform.localPosition = new Vector3(-3.7f, 0f, 0f);
			items[1].transform.localPosition = new Vector3(0f, 0f, 0f);
			items[2].transform.localPosition = new Vector3(3.7f, 0f, 0f);

			StartCoroutine(coClearPopupAnimation());

			CommonAnimation.StartFadeInOutAnimation(clearstarbg, 1);
			CommonAnimation.StartFadeInOutAnimation(clearstarbg2, 1.2f);
		}
	}

	/// <summary>
	/// Stops the fade animations of both layouts whichever one was shown, then asks for the hint
	/// count to be synced after any hints granted here.
	/// </summary>
	public void OnLeavePopup()
	{
		CommonAnimation.StopFadeInOutAnimation(clearstarbg);
		CommonAnimation.StopFadeInOutAnimation(clearstarbg2);
		CommonAnimation.StopFadeInOutAnimation(clearstarbg_timeAttack);
		CommonAnimation.StopFadeInOutAnimation(clearstarbg2_timeAttack);
		FacebookSync.RequestMessage(SYNC_KIND.SYNC_SAVE_HINTCOUNT);
	}
    #endregion

    #region Private Members
    private void OnClickOK()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("DailyClearPopup");

    }

    private void OnClickBox1()
    {
        BMSoundHelper.Play("se_btnclick");
        int index = 0;
        // Stops any running intro or selection coroutine before starting a new one, so only one
        // selection sequence drives the boxes at a time.
        StopAllCoroutines();
        StartCoroutine(coSelectAnimation(index));
    }

    private void OnClickBox2()
    {
        BMSoundHelper.Play("se_btnclick");
        int index = 1;
        StopAllCoroutines();
        StartCoroutine(coSelectAnimation(index));
    }
    private void OnClickBox3()
    {
        BMSoundHelper.Play("se_btnclick");
        int index = 2;
        StopAllCoroutines();
        StartCoroutine(coSelectAnimation(index));
    }

    /// <summary>
    /// Builds a random permutation by repeatedly moving a random remaining element to the result,
    /// which empties the list passed in. For example, [1,2,3] might become [2,3,1], and the
    /// caller's list ends up empty.
    /// </summary>
    private List<T> ShuppleList<T>(List<T> suppleTarget)
    {
        List<T> suppledList = new List<T>();

        while (suppleTarget.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, suppleTarget.Count);
            suppledList.Add(suppleTarget[index]);
            suppleTarget.RemoveAt(index);
        }

        return suppledList;
    }
    
	/// <summary>
	/// Returns the three box values with the drawn reward at the picked index, and writes all three
	/// into the hint labels so the unpicked boxes show the other two values.
	/// </summary>
	List<int> GetReward(int index)
	{
		Debugger.Assert (index >= 0, "DailyClearPopupHandler index >= 0");
		
		// Range(1, 101) gives 1 to 100: 1–40 gives 1 hint (40%), 41–75 gives 2 (35%), 76–100 gives
		// 3 (25%). For example, rnd 60 gives 2.
		int rnd = UnityEngine.Random.Range (1, 101);
		int reward = 1;
		if (rnd <= 40)
		{
			reward = 1;			
		}
		else if (rnd <= 75)
		{
			reward = 2;			
		}
		else
		{
			reward = 3;
		}		
        
		DWATTHelper.logEvent ("DailyClearReward", new object[]{reward});
		
		List<int> countList = new List<int>(){1,2,3};
		
		countList = this.ShuppleList<int> (countList);
		
		// The shuffle fixes which box shows which value, and a swap then forces the drawn reward
		// into the picked box. Example: index 0, shuffled [3,1,2] and reward 2 give findIndex 2,
		// and the swap makes [2,1,3].
		if (countList [index] != reward) 
		{
			int findIndex = countList.FindIndex ((item) => {
				return item == reward;
			});
			
			Debugger.Assert (findIndex >= 0, "Daily reward findIndex < 0");
			
			countList [findIndex] = countList [index];
			countList [index] = reward;
		}
		
		for (int i = 0; i < hintcounts.Length; i++)
		{
			hintcounts[i].text = string.Format("{0}", countList[i]);
            hintcounts[i].Commit();
		}
		
		return countList;
	}
	
	public static void SaveClearStatus(bool isTimeAttack)
	{
		// Time attack always uses the key Daily5; the normal layout uses the current package's
		// name, which ClickDaily chose by matching Daily1 to Daily4.
		// DailyPuzzlePopupHandler.SetData reads these keys back to mark modes as cleared today.
		string key = isTimeAttack ? "Daily5" : DataContainer<Data.Root>.Data.currentPackage.name;
		
		PlayerPrefs.SetString(key, System.DateTime.Now.ToString("yyyy-MM-dd"));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Runs the whole reveal for the picked box, then for the other boxes, and finally brings in
	/// the message and buttons. The hints are granted partway through, right after the picked box
	/// opens.
	/// </summary>
	IEnumerator coSelectAnimation(int index)
	{
		Debugger.Assert (index >= 0, "DailyClearPopupHandler index >= 0");
		
		// The flag is still set if an earlier run was cut off by StopAllCoroutines, for example by
		// a second box click, and that case is logged.
		if (onSelectAnimation)
			DWATTHelper.logEvent ("CRM_DETECTOR", new object[]{"DAILY_CLICK_TWICE", string.Empty});
		
		onSelectAnimation = true;
		
		block.SetActive(true);
		
		List<int> rewardCount = GetReward(index);
		
		Debugger.Assert(rewardCount.Count >= 0, "reward Count zero");
		
		// Pluralises from the count: 1 gives "1 NEW HINT!" and 2 gives "2 NEW HINTS!".
		message2.text = string.Format("{0} NEW HINT{1}!", rewardCount[index], rewardCount[index] <= 1 ? string.Empty : "S");
        message2.Commit();
        
		Sequence seq = new Sequence();
        seq.Insert(0f, boxs[index].gameObject.Bounce(0.2f, 2, 0.2f, null));
        seq.Insert(0f, boxs[index].gameObject.ShakeRot(1f, 7f));
        
		// Rotation is reset before playing, so a shake cut short by StopAllCoroutines does not
		// leave the box tilted.
		boxs[index].transform.localRotation = Quaternion.identity;
		seq.Play();

        yield return new WaitForSeconds(0.4f);

        HOTween.To(boxs[index].transform, 0.2f,
		   new TweenParms()
		   .Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
		   .Ease(EaseType.EaseInBack));

        yield return new WaitForSeconds(0.1f);

		GameObject newPerticle = Instantiate(particle);
		newPerticle.transform.parent = particleRoots[index].gameObject.transform;
		newPerticle.transform.localPosition = Vector3.zero;
		newPerticle.GetComponent<ParticleEmitter>().emit = true;

        BMSoundHelper.Play("se_gethint");

		yield return new WaitForSeconds(0.1f);

		// Once the picked box is swapped for its hint, the clear date is saved and the hints are
		// granted before the other boxes open.
		boxs[index].gameObject.SetActive(false);
		hints[index].gameObject.SetActive(true);

		// save clear status
		SaveClearStatus(false);

		// add hint count
		ProcessClearDailyPuzzle (rewardCount [index]);

		// Writes a marker naming this coroutine, saves it and then deletes it. If a marker is
		// still present on arrival, the assertion fails with the stored marker text as its
		// message.
		Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
		PlayerPrefs.SetString("save_assert_key", "DailyClearPopupHandler.coSelectAnimation");
		PlayerPrefs.Save();
		PlayerPrefs.DeleteKey("save_assert_key");
		PlayerPrefs.Save();

		yield return new WaitForSeconds(0.500f);

		// The unpicked boxes go through the same bounce, scale, particle and swap steps as the
		// picked one, but all at the same time.
		for (int i = 0; i < boxs.Length; i++)
		{
			if (i == index)
				continue;

			Sequence seqLocal = new Sequence();
			seqLocal.Insert(0f, boxs[i].gameObject.Bounce(0.2f, 2, 0.2f, null));
			seqLocal.Insert(0f, boxs[i].gameObject.ShakeRot(1f, 7f));
			boxs[i].transform.localRotation = Quaternion.identity;
			seqLocal.Play();
		}

		yield return new WaitForSeconds(0.4f);

		for (int i = 0; i < boxs.Length; i++)
		{
			if (i == index)
				continue;
			HOTween.To(boxs[i].transform, 0.2f,
				   new TweenParms()
				   .Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
				   .Ease(EaseType.EaseInBack));
		}

		yield return new WaitForSeconds(0.1f);

		for (int i = 0; i < boxs.Length; i++)
		{
			if (i == index)
				continue;
			GameObject newPerticleLocal = Instantiate(particle);
			newPerticleLocal.transform.parent = particleRoots[i].gameObject.transform;
			newPerticleLocal.transform.localPosition = Vector3.zero;
			newPerticleLocal.GetComponent<ParticleEmitter>().emit = true;
		}

        BMSoundHelper.Play("se_gethint");

		yield return new WaitForSeconds(0.1f);

		for (int i = 0; i < boxs.Length; i++)
		{
			if (i == index)
				continue;
			boxs[i].gameObject.SetActive(false);
			hints[i].gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(0.5f);

        BMSoundHelper.Play("se_questreward");

        // The won item moves to the centre at 1.5x scale, while the others fall to y = -20 and
        // keep their x.
        HOTween.To(items[index].transform, 0.3f,
           new TweenParms()
           .Prop("localPosition", Vector3.zero));

        HOTween.To(items[index].gameObject.transform, 0.3f,
            new TweenParms()
            .Prop("localScale", Vector3.one*1.5f));

		for (int i = 0; i < items.Length; i++)
		{
			if (i == index)
				continue;
			HOTween.To(items[i].transform, 0.8f,
			   new TweenParms().Prop("localPosition", new Vector3(items[i].transform.localPosition.x, -20, 0)));
		}

		yield return new WaitForSeconds(0.300f);

		HOTween.To(ribbon.transform, 0.3f,
		   new TweenParms()
		   .Prop("localScale", Vector3.one)
		   .Ease(EaseType.EaseOutBack));

		HOTween.To(shine.transform, 0.3f,
		   new TweenParms()
		   .Prop("localScale", Vector3.one)
		   .Ease(EaseType.EaseOutBack));

		yield return new WaitForSeconds(0.3f);

		HOTween.To(message1.transform, 0.3f,
		   new TweenParms()
		   .Prop("localScale", Vector3.zero));

		yield return new WaitForSeconds(0.300f);
				
		HOTween.To(message2.transform, 0.3f,
				   new TweenParms()
				   .Prop("localScale", Vector3.one)
				   .Ease(EaseType.EaseOutBack));

		yield return new WaitForSeconds(0.3f);

		HOTween.To(btnRoot.gameObject.transform, 0.5f,
				   new TweenParms()
				   .Prop("localScale", Vector3.one)
				   .Ease(EaseType.EaseOutBack));

		// block is kept active for the whole sequence and turned off here together with the flag.
		// A run stopped early leaves both still set until the next run ends.
		block.SetActive(false);

		onSelectAnimation = false;


	}
	
	/// <summary>
	/// Adds the hints to the wallet and saves it, logs the supply, increments and saves the daily
	/// clear count, then reports the clear to quests. Both layouts go through this single grant
	/// path.
	/// </summary>
	void ProcessClearDailyPuzzle (int itemCount)
	{
		PriveLio.Wallet.Gain("hint", itemCount, "quest");
		PriveLio.Wallet.Save();
		EconomyLog.SendEconomyLog(LOG_FROM.CLEAR_QUEST, LOG_TYPE.SUPPLY , "hint", itemCount);
		DataContainer<Data.Root>.Data.userdata.record.dailyClearCount++;
		DataContainer<Data.Root>.Data.userdata.SaveContext();
		
		QuestReporter.DaliyClear();   
	}
	
	// timeattack  게임이 끝났을 때 IEnumerator 
	IEnumerator coShowRewardFromTimeAttack(int itemCount)
	{
		// The hints are granted before any animation runs, so leaving early does not lose them.
		hintCounts_timeAttack.text = itemCount.ToString();
        hintCounts_timeAttack.Commit();

		// add hint count
		ProcessClearDailyPuzzle(itemCount);

		block_timeAttack.SetActive(true);

		// 초기 크기 설정
		objMoveItem.transform.localPosition = Vector3.zero;
		// All time-attack elements start at 1% scale and are scaled up to full size one after
		// another.
		objMoveItem.transform.localScale = new Vector3(0.01f, 0.01f, 1f);

		ribbon_timeAttack.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		shine_timeAttack.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		message1_timeAttack.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		message2_timeAttack.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		btnRoot_timeAttack.transform.localScale = new Vector3(0.01f, 0.01f, 1f);

		// Waits one frame so the reset scales are in place before the tweens start from them.
		yield return new WaitForEndOfFrame();

		float duration = 0.5f;

		HOTween.To(objMoveItem.transform, duration, new TweenParms().Prop("localScale", Vector3.one));

		yield return new WaitForSeconds(0.2f);

		HOTween.To(ribbon_timeAttack.transform, duration, new TweenParms().Prop("localScale", Vector3.one));

		// Unlike the normal layout, a count of 0 here also gets the plural "S".
		message2_timeAttack.text = string.Format("{0} NEW HINT{1}!", itemCount, itemCount != 1 ? "S" : string.Empty);
		message2_timeAttack.Commit();
		
		yield return new WaitForSeconds(duration);

		duration = 0.3f;
		// The grown item slides up to y = 3.17 before the shine and messages appear.
		HOTween.To(objMoveItem.transform, duration, new TweenParms().Prop("localPosition", new Vector3(0, 3.17f, 0)));

		yield return new WaitForSeconds(duration);

		duration = 0.4f;
		HOTween.To(shine_timeAttack.transform, duration, new TweenParms().Prop("localScale", Vector3.one));

		yield return new WaitForSeconds(duration);

		duration = 0.2f;
		HOTween.To(message1_timeAttack.gameObject.transform, duration, new TweenParms().Prop("localScale", Vector3.one));

		yield return new WaitForSeconds(duration);

		duration = 0.5f;
		HOTween.To(message2_timeAttack.gameObject.transform, duration, new TweenParms().Prop("localScale", Vector3.one));

		yield return new WaitForSeconds(duration);

		duration = 0.2f;
		HOTween.To(btnRoot_timeAttack.gameObject.transform, duration, new TweenParms().Prop("localScale", Vector3.one));

		yield return new WaitForSeconds(duration);

		block_timeAttack.SetActive(false);
	}


	/// <summary>
	/// Pops in the item row, the title and the message root 0.1 s apart, after OnEnterPopup has set
	/// them to zero scale.
	/// </summary>
	IEnumerator coClearPopupAnimation()
	{
        BMSoundHelper.Play("se_clearpopup");

		BMCommon.GameObjectExt2.Popup (itemRoot.gameObject, 0.5f);
        yield return new WaitForSeconds(0.1f);
		BMCommon.GameObjectExt2.Popup (title.gameObject, 0.5f);
        yield return new WaitForSeconds(0.1f);
		BMCommon.GameObjectExt2.Popup (messageRoot.gameObject, 0.5f);
    }


    private void OnEscape()
    {
        Scene.ClosePopup("DailyClearPopup");
    }
    #endregion

    #region Public Variables
    /// <summary>
    /// Defaults to "ETC" and is overwritten per mode by DailyPuzzlePopupHandler (for example "easy"
    /// or "timeattack") before play starts.
    /// </summary>
    public static string clearDailyPuzzleZone = "ETC";

	public GameObject objGeneralRoot;
	public GameObject itemRoot;
	public GameObject ribbon;
	public GameObject btnRoot;
	
	
	
	public tk2dTextMesh title;

	public GameObject messageRoot;
	public tk2dSprite clearstarbg;
	public tk2dSprite clearstarbg2;
	public GameObject shine;

	public GameObject[] items;
	/// <summary>
	/// boxs, hints, hintcounts, items and particleRoots are parallel arrays: entry i of each
	/// belongs to box i.
	/// </summary>
	public tk2dSprite[] boxs;
	public GameObject[] hints;
	public tk2dTextMesh[] hintcounts;
	public tk2dTextMesh message1;
	public tk2dTextMesh message2;

	public GameObject[] particleRoots;
	public GameObject particle;
	public static string closeMessage;

	public GameObject block;




	// timeattack용 변수
	[HeaderAttribute("TimeAttack")]
	public GameObject objTimeAttackRoot;
	public GameObject objMoveItem;
	public GameObject ribbon_timeAttack;
	public GameObject shine_timeAttack;
	public tk2dTextMesh message1_timeAttack;
	public tk2dTextMesh message2_timeAttack;
	public GameObject btnRoot_timeAttack;
	public GameObject block_timeAttack;
	public tk2dSprite clearstarbg_timeAttack;
	public tk2dSprite clearstarbg2_timeAttack;
	
	public tk2dTextMesh hintCounts_timeAttack;
	
	#endregion

	#region Private Variables
	[SerializeField]
    private tk2dCamera cam;
    [SerializeField]
    private GameObject curtain;
	#endregion

	#region uno in private
	// 코로틴 애니메이션 옵져버 블럭 되는 현상 수정
	bool onSelectAnimation=false;
	
	#endregion
}
