/*
 * Renders one level button from its record and the current package: an icon for replay, clear,
 * last-level or every-twentieth-level state, a locked or playable background, and a number font
 * chosen by package kind. Clicking forwards the widget to the scene's LevelSceneHandler.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class LevelWidgetHandler : MonoBehaviour, IWidget
{
	public Data.Level data;
	public tk2dTextMesh text;
	public tk2dSprite sprite;
	public tk2dUIChildColorUpDown childColorUpDown;
	public tk2dUITweenItem tweenItem;

	public tk2dSprite icon;
	public tk2dSprite icon2;

	public tk2dFontData pinkFont;
	public tk2dFontData yellowFont;
	public tk2dFontData violetFont;
	public tk2dFontData blueFont;
	
	public void SetData (Data.Level _data)
	{
		Debugger.Assert(_data != null, "LevelWidgetHandler _data != null");

		data = _data;
		DoDataExchange();
	}

	public void DoDataExchange ()
	{
		icon.gameObject.SetActive(false);
	
		// Level numbers are zero-based, so with 30 levels the one with num 29 is last.
		bool isLast = data.num + 1 == DataContainer<Data.Root>.Data.currentPackage.levels.Length; 

		//다시 하기 중이면
		if (data.record.isReplaying)
		{
			icon.gameObject.SetActive(true);
			icon.spriteName = "icon_star";
		}
		//클리어 if
		else if (data.record.isClear)
		{
			icon.gameObject.SetActive(true);
			icon.spriteName = "icon_star";
		}
		//마지막 레벨이면 
		else if (isLast)
		{		
			if (!data.record.locked)
			{
				icon.gameObject.SetActive(true);
				icon.spriteName = "icon_crown";
			}
			
			icon2.spriteName = "icon_crown";
		}
		//20 배수마다
		else if (DataContainer<Data.Root>.Data.currentPackage.name != "Novice" && 
			 (data.num + 1) % 20 == 0)
		{		
			// Gift icons mark every twentieth level outside the Novice package, e.g. num 19 shown
			// as 20; icon2 keeps the gift for the locked state.
			if (!data.record.locked)
			{
				icon.gameObject.SetActive(true);
				icon.spriteName = "icon_gift";
			}

			icon2.spriteName = "icon_gift";
		}

		//노비스 팩이면서 잠겨있다면 마지막인 상자도 잠긴 상자로 표시
		if (DataContainer<Data.Root>.Data.currentPackage.name == "Novice" && data.record.locked && !isLast)
			icon2.spriteName = "icon_locked";

		//레벨 잠김
		if (data.record.locked)
		{
			tweenItem.enabled = false;
			childColorUpDown.enabled = false;

			text.gameObject.SetActive(false);
			sprite.spriteName = "btn_level_locked";

			icon2.gameObject.SetActive(true);
		}
		else
		{
			tweenItem.enabled = true;
			childColorUpDown.enabled = true;
			
			text.gameObject.SetActive(true);

			// D2 pads to at least two digits: num 4 shows "05", num 99 shows "100".
			text.text = string.Format("{0:D2}", data.num + 1);
			text.Commit();

			//if isClear
			if (!data.record.isReplaying && data.record.isClear)
			{
				// Replaying levels skip the yellow clear style even when cleared and fall through
				// to the package styles: rotate mode first, then paid packages, then basic.
				text.font = yellowFont;
				sprite.spriteName = "btn_level_clear";
			}
			//rotateMode 일 때
			else if (DataContainer<Data.Root>.Data.currentPackage.isRotateMode)
			{
				text.font = blueFont;
				sprite.spriteName = "btn_level_play_rotate";				
			}
			else if (DataContainer<Data.Root>.Data.currentPackage.iap != null)
			{
				text.font = violetFont;
				sprite.spriteName = "btn_level_play_premium";
			}
			else
			{
				text.font = pinkFont;
				sprite.spriteName = "btn_level_play_basic";
			}
			
			icon2.gameObject.SetActive(false);
		}
	}

	private void OnClick_Self()
	{
		// With the cheat flag on, locked levels open too.
		if (!Profile.IsEnableCheat)
		{
			if (data.record.locked)
				return;
		}

		BMSoundHelper.Play("se_btnclick", false, 1f);

		// The scene root found from the parent must carry a LevelSceneHandler.
		LevelSceneHandler levelScene = Scene.FindSceneRoot(this.transform.parent.gameObject).GetComponent<LevelSceneHandler>();
		levelScene.OnClick_stage(this);
    }
}
