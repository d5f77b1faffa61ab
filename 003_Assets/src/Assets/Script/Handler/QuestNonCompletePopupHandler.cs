/*
 * Shows an unfinished quest's title and "desc and get N hints!" text with exactly one button. A
 * null action shows OK. Otherwise Go Now appears, unless the action targets a locked level
 * package, in which case the disabled button appears instead. OnClickGoNow closes with true and
 * Close or Escape close with false, which is the value the opener reads to decide whether to run
 * the action.
 */
using UnityEngine;


using PriveLio;


public class QuestNonCompletePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]	private tk2dCamera cam;
    [SerializeField]    private GameObject curtain;

    public GameObject btnDisableGoNow;
	public GameObject btnGoNow;
	public GameObject btnOk;

	public tk2dTextMesh title;
	public tk2dTextMesh description;

	Data.Quest quest;

	#region IWidgetHandler
	public void DoDataExchange()
	{

	}
	#endregion

	#region IPopupWnd implementation
	public void OnEnterPopup(object param)
	{
		quest = (Data.Quest)param;

		title.text = quest.title;
		title.Commit();

		btnGoNow.SetActive(false);
		btnOk.SetActive(false);
		btnDisableGoNow.SetActive(false);

		if (quest.action != null)
		{
			string[] splitAction = quest.action.Split(new char[] {','});
			// For "Scene,LevelScene, Name" the package is matched by the trimmed third field. If
			// no package matches, the assert fires and index 0 is used.
			if (splitAction[0].Equals("Scene") && splitAction[1].Equals("LevelScene"))
			{
				int index = System.Array.FindIndex(Root.Data.packages, (package) =>
				{
					return package.name.Equals(splitAction[2].Trim());
				});
				PriveLio.Diagnostics.Debugger.Assert(index >= 0, "QuestNonCompletePopupHandler action is invalid : " + quest.action);
				index = index >= 0 ? index : 0;

				if (Root.Data.packages[index].isRotateMode)
				{
					if (Root.Data.userdata.record.isRotateLocked)
					{
						btnDisableGoNow.SetActive(true);
					}
				}
				else
				{
					if (Root.Data.packages[index].unLockCondition != null)
					{
						if (Root.Data.packages[index].record.isLocked == true)
						{
							// 뉴락 조건이 있고 언락 상태가 아니면서 버튼이 활성화 되는 경우는 없다.
							btnDisableGoNow.SetActive(true);
						}
					}
				}
			}

			// This also covers non-scene actions, which always get Go Now.
			if (btnDisableGoNow.activeSelf == false)
			{
				// 비활성화 상태가 아니면 보이게 한다.
				btnGoNow.SetActive(true);
			}
		}
		else
		{
			btnOk.SetActive(true);
		}

		SetDescription(quest);
	}

	void SetDescription(Data.Quest quest)
	{
		string hintCountText = (quest.rewardCount <= 1) ? string.Format("{0} hint!", quest.rewardCount) : string.Format("{0} hints!", quest.rewardCount);

		description.text = string.Format ("{0} and get {1}", quest.desc, hintCountText);
		description.Commit ();
	}

	public void OnLeavePopup()
	{

	}
	#endregion

	void OnClickClose()
	{
		BMSoundHelper.Play("se_btnclick", false, 1.0f);
		Scene.ClosePopup("QuestNonCompletePopup", false);
	}
	
	void OnClickGoNow()
	{
		BMSoundHelper.Play("se_btnclick", false, 1.0f);
		Scene.ClosePopup("QuestNonCompletePopup", true);
	}

	void OnEscape ()
	{
		Scene.ClosePopup("QuestNonCompletePopup", false);
	}
}
