/*
 * Renders one package card: its style comes from rotate mode, paid or basic kind, then is
 * overridden by the locked or cleared state, and it shows the clear count, a new badge and a
 * notice dot. One-time clear and unlock animations run as coroutines that shrink one icon, play a
 * particle burst and grow the next, and their flags are persisted as soon as they start. Every
 * record change is saved through the same guarded sequence with the save_assert_key marker in
 * PlayerPrefs. A click tells the scene root about the package and then clears its new flags.
 */
using System.Collections;
using UnityEngine;
using PriveLio.Diagnostics;

public class PackageWidgetHandler : MonoBehaviour, IWidget
{
	private GameObject parent;

	public Data.Package data;
	
	public tk2dTextMesh nameText;
	public tk2dTextMesh desc;
	
	public tk2dTextMesh clearText;
	public tk2dSprite clearbg;

	public tk2dSprite sprite;
	
	public tk2dSprite icon;
	public tk2dSprite icon2;		// 잠김, 달성

	public GameObject textLocked;

	public GameObject noti;
	public GameObject iapLock;

	public tk2dTextMesh starCount;
	public GameObject badge;		// 새로 추가됨을 알림

	public GameObject shine;
	public ParticleSystem crossParticle;			//크로스 이펙트(크고 멋지게)

	public tk2dFontData pinkFont;
	public tk2dFontData greyFont;
	public tk2dFontData violetFont;
	public tk2dFontData blueFont;
	public tk2dFontData yellowFont;
	
	public void SetData(Data.Package _data)
	{
		Debugger.Assert(_data != null, "PackageWidgetHandler _data != null");

		data = _data;


		//강제로 new 표시가 안뜨게
		if (DataContainer<Data.Root>.Data.userdata.record.isFirstVersion && data.record.isNew)
		{
			//로깅
			Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
			// A marker naming this call site is saved before the record is written and deleted
			// after; if a save is cut off in between, the key survives and the next guarded save's
			// assert reports where it came from. The same sequence recurs in every save below.
			PlayerPrefs.SetString("save_assert_key", "PackageWidgetHandler.SetData1");
			PlayerPrefs.Save();
			data.record.isNew = false;
			data.SaveContext();
			PlayerPrefs.DeleteKey("save_assert_key");
			PlayerPrefs.Save();
		}

		//business version이 맞고 isNew 상태라면
		if (data.updateNumber == PlannerBuild.Instance.updateNumber && data.record.isNew)
			badge.SetActive(true);
		else
			badge.SetActive(false);

		
		textLocked.SetActive(false);
		iapLock.SetActive(false);
		clearText.gameObject.SetActive(true);

		shine.SetActive(false);

		// Packages with 100 or more levels shrink the count text to 0.75 scale.
		if (data.levels.Length >= 100)
			clearText.gameObject.transform.localScale = Vector3.one * 0.75f;
		else
			clearText.gameObject.transform.localScale = Vector3.one;
		
		// if rotateMode
		if (data.isRotateMode)
		{
			sprite.spriteName = "btn_package_rotate";
			clearbg.spriteName = "bg_package_rotate_count";

			desc.font = blueFont;
			clearText.font = blueFont;
		}
		else if (data.iap != null)
		{
			sprite.spriteName = "btn_package_premium";
			clearbg.spriteName = "bg_package_premium_count";

			desc.font = violetFont;
			clearText.font = violetFont;
		}
		// if basic
		else
		{
			sprite.spriteName = "btn_package_basic";
			clearbg.spriteName = "bg_package_basic_count";

			desc.font = pinkFont;
			clearText.font = pinkFont;
		}
		

		icon.gameObject.SetActive(false);
		icon2.gameObject.SetActive(false);

		// Scales are reset because the animations below tween them to zero.
		icon.gameObject.transform.localScale = Vector3.one;
		icon2.gameObject.transform.localScale = Vector3.one;
       		

		// 해금되지 않은 팩 잠김 표시		
		if (data.record.isLocked)
		{
			// Locked packages override the style chosen above: paid ones show the unlock target in
			// starCount, free ones the locked label, and the clear count is hidden.
			desc.font = greyFont;

			// 유료 상품일때 
			if (data.iap != null) 
			{
				iapLock.SetActive(true);
				starCount.text = data.unLockTarget;
				starCount.Commit();
			}				
			else
				textLocked.SetActive(true);
	
			clearText.gameObject.SetActive(false);
			sprite.spriteName = "btn_package_lock";
			clearbg.spriteName = "bg_package_locked_count";

			icon.gameObject.SetActive(true);
            icon.spriteName = "icon_locked";
		}
		// 해금과 별개로 클리어를 달성했음 
		else if (data.record.isClear)
		{
			icon2.gameObject.SetActive(true);
			icon.spriteName = "icon_crown";
			clearbg.spriteName = "bg_package_completed_count";
			sprite.spriteName = "btn_quest_completed";

			desc.font = yellowFont;
			clearText.font = yellowFont;

			shine.SetActive(true);
		}
		else	//잠김, 클리어 둘다 아님
		{
			// The lock icon stays while an unlock animation is still owed, so UnLockAnimation can
			// later turn it into the star.
			icon.gameObject.SetActive(true);
			//새로운 팩인데, 언락 애니메이션이 한 번도 진행되지 않았을 때 
			if (data.record.isNewUnlock && !data.record.isUnlockAnimation)
				icon.spriteName = "icon_locked";
			else
				icon.spriteName = "icon_star";
		}

		nameText.text = data.display;
		nameText.Commit();

		desc.text = data.desc;
		desc.Commit();

		// Shows cleared over total levels, e.g. "12/50".
		clearText.text = string.Format("{0}/{1}", data.ClearCount(), data.levels.Length);
		clearText.Commit();

		//클리어됐을 때 언락 애니메이션
		if (data.record.isClear && !data.record.isClearAnimation)
		{
			// The flag is saved right after the coroutine starts, so the clear animation plays
			// once even if the card is rebuilt.
			StartCoroutine(coClearPopupAnimation());

			//로깅
			Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
			PlayerPrefs.SetString("save_assert_key", "PackageWidgetHandler.SetData2");
			PlayerPrefs.Save();
			data.record.isClearAnimation = true;
			data.SaveContext();
			PlayerPrefs.DeleteKey("save_assert_key");
			PlayerPrefs.Save();
		}

		noti.SetActive(data.record.isNewUnlock);
		
		DoDataExchange();
    }

	public void DoDataExchange ()
	{
	}

	/// <summary>
	/// 팩 클리어 애니메이션
	/// </summary>
	private IEnumerator coClearPopupAnimation()
	{
		// Holds the star 0.5 s, shrinks it over 0.3 s with a wait matching the tween, then bursts
		// the particle and grows icon2 from zero with an overshooting ease.
		icon.gameObject.SetActive (true);
		icon2.gameObject.SetActive (false);

		icon.spriteName = "icon_star";
		
		yield return new WaitForSeconds(0.5f);

		Holoville.HOTween.HOTween.To (icon.gameObject.transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.zero));
		yield return new WaitForSeconds(0.3f);

		crossParticle.Play ();
		
		icon.gameObject.SetActive(false);
		icon2.gameObject.SetActive(true);
		
		icon2.gameObject.transform.localScale = Vector3.zero;

		Holoville.HOTween.HOTween.To (icon2.gameObject.transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one).Ease(Holoville.HOTween.EaseType.EaseOutBack));
		
		BMSoundHelper.Play("se_hintin", false, 1f);
	}

	/// <summary>
	/// 팩 언락 애니메이션
	/// </summary>
	public void UnLockAnimation()
	{
		// Runs only while an unlock is new and not yet animated, and persists isUnlockAnimation at
		// once so later calls do nothing.
		if (data.record.isNewUnlock && !data.record.isUnlockAnimation)
		{
			StartCoroutine(coUnlockPopupAnimation());

			//로깅
			Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
			PlayerPrefs.SetString("save_assert_key", "PackageWidgetHandler.UnLockAnimation");
			PlayerPrefs.Save();
			data.record.isUnlockAnimation = true;
			data.SaveContext();
			PlayerPrefs.DeleteKey("save_assert_key");
			PlayerPrefs.Save();
		}
	}
	
	private IEnumerator coUnlockPopupAnimation()
	{
		icon.gameObject.SetActive (true);
		icon.spriteName = "icon_locked";
		yield return new WaitForSeconds(0.5f);

		Holoville.HOTween.HOTween.To (icon.gameObject.transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.zero));
		yield return new WaitForSeconds(0.3f);
		
		crossParticle.Play ();

		// Unlike the clear animation, the same icon swaps from lock to star and grows back to full
		// size.
		icon.spriteName = "icon_star";

		Holoville.HOTween.HOTween.To (icon.gameObject.transform, 0.3f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one).Ease(Holoville.HOTween.EaseType.EaseOutBack));
		
		BMSoundHelper.Play("se_hintin", false, 1f);
	}	
	
	/// <summary>
	/// 난이도 상자 클릭
	/// </summary>
	/// <param name="obj">클릭된 아이템.</param>
	public void OnClick_Self(tk2dUIItem obj)
	{
		BMSoundHelper.Play("se_btnclick", false, 1f);

		// Finishes any tweens registered under the id formed from this object's name and the
		// package name before the scene reacts.
		Holoville.HOTween.HOTween.Complete(name + string.Empty + data.name);

		parent = Scene.FindSceneRoot(obj.transform.parent.gameObject);

		// The scene root receives OnClick_package before the new flags below are cleared, so it
		// still sees them set.
		parent.SendMessage("OnClick_package", this);

		//new 어노테이션
		if (data.record.isNew)
		{
			//로깅
			Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
			PlayerPrefs.SetString("save_assert_key", "PackageWidgetHandler.OnClick_Self1");
			PlayerPrefs.Save();
			data.record.isNew = false;
			data.SaveContext();
			PlayerPrefs.DeleteKey("save_assert_key");
			PlayerPrefs.Save();

			badge.SetActive(false);
		}

		if (data.record.isNewUnlock)
		{
			//로깅
			Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
			PlayerPrefs.SetString("save_assert_key", "PackageWidgetHandler.OnClick_Self2");
			PlayerPrefs.Save();
			data.record.isNewUnlock = false;
			data.SaveContext();
			PlayerPrefs.DeleteKey("save_assert_key");
			PlayerPrefs.Save();
		}
    }
}
