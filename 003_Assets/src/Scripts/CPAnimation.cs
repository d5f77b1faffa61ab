/*
 * Plays an intro animation each time the object is enabled. All four sprites are shrunk to zero
 * and the two star backgrounds start fading in and out. A coroutine then pops the sprites in one
 * after another, and disabling the object stops that coroutine.
 */
using System.Collections;
using UnityEngine;

public class CPAnimation : MonoBehaviour
{
    #region Variable
    public tk2dSprite icon;

    public tk2dSprite newGame;

    public tk2dSprite starbg;

    public tk2dSprite starbg2;

    private Coroutine animationRoutine;
    #endregion

    #region Method
    void OnEnable()
    {
        StartAnimation();
    }

    void OnDisable()
    {
        StopAnimation();
    }

    private void StartAnimation()
    {
        this.icon.gameObject.transform.localScale = Vector3.zero;
        this.starbg.gameObject.transform.localScale = Vector3.zero;
        this.starbg2.gameObject.transform.localScale = Vector3.zero;
        this.newGame.gameObject.transform.localScale = Vector3.zero;        

        CommonAnimation.StartFadeInOutAnimation(this.starbg, 1.0f);
        CommonAnimation.StartFadeInOutAnimation(this.starbg2, 1.2f);

        // The handle is kept so that StopAnimation stops only this coroutine.
        animationRoutine = StartCoroutine(coStartAnimation());
    }

    private void StopAnimation()
    {
        // The handle is cleared after stopping, so a repeated disable does nothing.
        if (animationRoutine != null)
        {
            StopCoroutine(animationRoutine);
            animationRoutine = null;
        }
    }

    /// <summary>
    /// Measured from enable, the icon pops at 0.5s, the new-game sprite at 0.6s and both stars at
    /// 0.8s.
    /// </summary>
    IEnumerator coStartAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        this.icon.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.1f);
        this.newGame.gameObject.Popup(0.5f);

        yield return new WaitForSeconds(0.2f);
        this.starbg.gameObject.Popup(0.5f);
        this.starbg2.gameObject.Popup(0.5f);
    }
    #endregion
}
