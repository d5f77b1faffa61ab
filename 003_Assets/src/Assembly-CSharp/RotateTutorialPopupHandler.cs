/*
 * Plays a looping demonstration of tapping a block to rotate it and then moving it, for as long as
 * the popup is open. OnEnterPopup decides whether the OK button starts hidden, clears and saves
 * the first-rotate flag, and starts the sequence. OnLeavePopup kills the sequence and puts every
 * animated object back in its rest pose. The sequence is tagged with this component's instance ID,
 * which is the handle StopAnimation uses to kill it.
 */
using Data;
using UnityEngine;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;

public class RotateTutorialPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;

    [SerializeField]
    private tk2dTextMesh textTap;

    [SerializeField]
    private Transform transformBlock;

    [SerializeField]
    private Transform transformFinger;

    [SerializeField]
    private GameObject[] outline;

    [SerializeField]
    private GameObject[] boxWidget;

    [SerializeField]
    private GameObject okButton;


    #region IHandlerBase implementation

    public void DoDataExchange()
    {
    }

    #endregion


    #region IPopupWnd

    public void OnEnterPopup(object param)
    {
        // On the first opening OK starts hidden, and the callback at 2.0 s into the loop shows it,
        // so the player sees one press-and-rotate before they can leave.
        if (DataContainer<Data.Root>.Data.tutorialdata.record.isFirstRotate == true)
        {
            okButton.SetActive(false);
        }
        else
        {
            okButton.SetActive(true);
        }

        Debugger.Assert(!PlayerPrefs.HasKey("save_assert_key"), PlayerPrefs.GetString("save_assert_key"));
        PlayerPrefs.SetString("save_assert_key", "RotateTutorialPopupHandler.OnEnterPopup");
        PlayerPrefs.Save();
        // The flag is cleared after being read above, so every later opening shows OK at once.
        DataContainer<Data.Root>.Data.tutorialdata.record.isFirstRotate = false;
        DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
        PlayerPrefs.DeleteKey("save_assert_key");
        PlayerPrefs.Save();

        PlayAnimation();
    }

    public void OnLeavePopup()
    {
        StopAnimation();
    }

    #endregion

    void Close()
    {
        BMSoundHelper.Play("se_btnclick");

        Scene.ClosePopup("RotateTutorialPopup");
    }

    void OnEscape()
    {
        Scene.ClosePopup("RotateTutorialPopup");
    }

    void PlayAnimation()
    {
        float delay = 0.5f;
        // Loops(-1) repeats without end. One pass lasts 3.0 s, because the last tweens start at
        // 2.5 s and run 0.5 s.
        var sequence = new Sequence(new SequenceParms().IntId(GetInstanceID()).Loops(-1));

        // Color is a struct, so each Prop call stores a copy of its value at that moment. The
        // lambda at time 0 captures the variable instead and reads it when it runs, after the last
        // assignment has set alpha to 0.
        Color targetColor = Color.white;
        targetColor.a = 0;

        sequence.InsertCallback(0.0f, () =>
        {
            for (int i = 0; i < outline.Length; i++)
            {
                outline[i].SetActive(false);
            }
            textTap.color = targetColor;

            for (int i = 0; i < boxWidget.Length; i++)
            {
                boxWidget[i].transform.localEulerAngles = Vector3.zero;
            }
        });


        // With delay 0.5, the finger presses from 0.5 to 1.0 s, and the text fades in and the
        // outlines show at 0.6 s. At 1.0 s the text fades out, the finger releases, the outlines
        // hide and the block turns to 60 degrees.
        targetColor.a = 1;
        var param = new TweenParms().Prop("color", targetColor);
        sequence.Insert(delay + 0.1f, HOTween.To(textTap, 0.2f, param));


        param = new TweenParms().Prop("localScale", Vector3.one * 0.8f);
        sequence.Insert(delay, HOTween.To(transformFinger, 0.5f, param));

        sequence.InsertCallback(delay + 0.1f, () =>
        {
            for (int i = 0; i < outline.Length; i++)
            {
                outline[i].SetActive(true);
            }            
        });


        targetColor.a = 0;
        param = new TweenParms().Prop("color", targetColor);
        sequence.Insert(delay + 0.5f, HOTween.To(textTap, 0.1f, param));


        param = new TweenParms().Prop("localScale", Vector3.one);
        sequence.Insert(delay + 0.5f, HOTween.To(transformFinger, 0.5f, param));

        sequence.InsertCallback(delay + 0.5f, () =>
        {
            for (int i = 0; i < outline.Length; i++)
            {
                outline[i].SetActive(false);
            }
        });

        Vector3 blockTargetAngles = new Vector3(0, 0, 60);
        param = new TweenParms().Prop("localEulerAngles", blockTargetAngles);
        sequence.Insert(delay + 0.5f, HOTween.To(transformBlock, 0.2f, param));

        sequence.InsertCallback(delay + 0.5f, () =>
        {
            for (int i = 0; i < boxWidget.Length; i++)
            {
                // 300 degrees is -60, the opposite of the block's 60-degree turn.
                boxWidget[i].transform.localEulerAngles = new Vector3(0, 0, 300);
            }
        });


        param = new TweenParms().Prop("localScale", Vector3.one * 0.8f);
        sequence.Insert(delay + 1.5f, HOTween.To(transformFinger, 0.5f, param));

        sequence.InsertCallback(delay + 1.5f, () =>
        {
            if (!okButton.activeSelf)
                okButton.SetActive(true);
        });

        // From here the times are 1.7 plus an offset: the outlines show at 2.2 s, and the block
        // and finger move at 2.5 s.
        delay = 1.7f;
        sequence.InsertCallback(delay + 0.5f, () =>
        {
            for (int i = 0; i < outline.Length; i++)
            {
                outline[i].SetActive(true);
            }
        });


        var targetPos = new Vector3(1.1f, 1.5f, 0);
        param = new TweenParms().Prop("localPosition", targetPos);
        sequence.Insert(delay + 0.8f, HOTween.To(transformBlock, 0.5f, param));


        targetPos = new Vector3(1.1f, 1.5f, -1);
        param = new TweenParms().Prop("localPosition", targetPos);
        sequence.Insert(delay + 0.8f, HOTween.To(transformFinger, 0.5f, param));

        sequence.Play();
    }

    /// <summary>
    /// The rest pose set here is what the tweens start from on the next PlayAnimation, since
    /// HOTween.To runs from current values. OK ends visible whatever the first-run state was.
    /// </summary>
    void StopAnimation()
    {
        HOTween.Kill(this.GetInstanceID());       
        transformBlock.localPosition = Vector3.zero;
        transformBlock.localEulerAngles = Vector3.zero;
        transformFinger.localPosition = new Vector3(0, 0, -1);
        transformFinger.localScale = Vector3.one;

        for (int i = 0; i < outline.Length; i++)
        {
            outline[i].SetActive(false);
        }

        Color targetColor = Color.white;
        targetColor.a = 0;
        textTap.color = targetColor;
        okButton.SetActive(true);
    }
}
