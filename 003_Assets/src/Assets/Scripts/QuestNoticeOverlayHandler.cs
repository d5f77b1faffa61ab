/*
 * Shows a banner overlay when a quest completes or something unlocks, then closes itself.
 * OnEnterUIOveray reads an object array, picks one of the two backgrounds and fills its text, then
 * calls ShowAnimation on it. The tween sequence carries the id "QuestNoticeOverlay" and calls
 * StopAnimation when it completes. StopAnimation kills every tween with that id and closes the
 * overlay through OverlayQue.
 */
using UnityEngine;
using PriveLio.Diagnostics;
using Holoville.HOTween;

public class QuestNoticeOverlayHandler : MonoBehaviour, IUIOverlay, IHandlerBase {
	#region IUIOverlay implementation
	[SerializeField]
	tk2dCamera cam;
    [SerializeField]
    GameObject curtain;
	/// <summary>
	/// Static, so all instances share it: it is set while the quest popup transition is pending and
	/// cleared inside that transition's callback, which blocks a second open during the animation.
	/// </summary>
	static bool isOpenedQuestPopup = false;
    public tk2dTextMesh questTitle;
    public tk2dTextMesh unLockTitle;
    public tk2dTextMesh unLockMessage;
    public GameObject questBg;
    public GameObject unLockBg;

	public void DoDataExchange()
	{
	}

	public void OnEnterUIOveray(object param)
	{
        BMSoundHelper.Play("se_questcomp");

		// A higher depth makes this camera render after cameras with lower depth, so the banner
		// draws on top.
		cam.GetComponent<Camera>().depth = 10;
		questBg.SetActive ( false);
		unLockBg.SetActive ( false);
		// Element 0 is "Quest" or "Unlock". Element 1 is an int quest index for "Quest" and a name
		// string for "Unlock". Any other kind leaves both backgrounds hidden.
		object[] data = (object[])param;

		if ( ((string)data[0]).Equals("Quest") == true) {
			questBg.SetActive ( true);

			int index = (int)data[1];
			ShowAnimation (questBg);

			questTitle.text = DataContainer<Data.Root>.Data.quests[index].title;
			questTitle.Commit();
		} else if ( ((string)data[0]).Equals("Unlock") == true) {
			unLockBg.SetActive ( true);

			ShowAnimation (unLockBg);

			unLockTitle.text = (string)data[1];
			unLockTitle.Commit();
			unLockMessage.text = "Package Unlocked!";

			// The default "Package Unlocked!" text is replaced only for these two exact names.
			if ( ((string)data[1]).Equals("Rotate Mode") == true)
				unLockMessage.text = "New mode Unlocked!";

			else if ( ((string)data[1]).Equals("Daily puzzle") == true)
				unLockMessage.text = "Daily puzzle unlocked!";


            unLockMessage.Commit();
		}
    }

	public void OnLeaveUIOveray()
	{
	}

    void GotoQuest() {
        BMSoundHelper.Play("se_btnclick");
        StopAnimation();

        if(Scene.IsPopupOpen("QuestPopup") == false && isOpenedQuestPopup == false) {
            isOpenedQuestPopup = true;
            BlockPopupTransition.PopupAnimation(()=> {
                Scene.ShowPopup("QuestPopup",null);
                isOpenedQuestPopup = false;
            });
        }
        
    }

    void GotoPackage() {
        BMSoundHelper.Play("se_btnclick");
        StopAnimation();

    }

    void ShowAnimation(GameObject bg) {
        // Killing first makes a new notice restart from the top, so it does not run alongside an
        // older sequence. Timeline: 0.3s down from y 1.5 to -1.5, a 3s hold, 0.1s back up, 3.4s in
        // total.
        HOTween.Kill("QuestNoticeOverlay");
        Vector3 bgTarget = new Vector3(0, -1.5f, 0);
        bg.transform.localPosition = new Vector3(0, 1.5f, 0);
        
        var sequence = new Sequence(new SequenceParms().
            Id("QuestNoticeOverlay").
            OnComplete(StopAnimation));
        sequence.Append(HOTween.To(bg.transform, 0.3f, "localPosition", bgTarget));
        sequence.AppendInterval(3);
        sequence.Append(HOTween.To(bg.transform, 0.1f, "localPosition", new Vector3(0, 1.5f, 0)));
        sequence.Play();
    }

    void StopAnimation() {
        HOTween.Kill("QuestNoticeOverlay");
        OverlayQue.CloseOverlay("QuestNoticeOverlay");
    }
    #endregion
}
