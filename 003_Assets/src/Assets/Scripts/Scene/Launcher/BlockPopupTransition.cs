/*
 * Wraps a callback in a spotlight transition. The scene is locked, runs 0.5 s out, calls back,
 * runs 0.5 s in, then unlocks. One transition object is created lazily and reused.
 */
using System.Collections;
using PriveLio.Diagnostics;
using UnityEngine;

public static class BlockPopupTransition
{
	private static Transition popupTransition = null;
	
	public static void PopupAnimation(System.Action callback)
	{
		if (popupTransition == null)
			popupTransition = new HexagonSpotlightTransition();
		TaskManager.StartCoroutine(CoPopupAnimation(callback));		
	}
	
	static IEnumerator CoPopupAnimation(System.Action callback)
	{
		Scene.Lock();
		TaskManager.StartCoroutine(popupTransition.CoTransitionOut(0.5f));
		// This wait equals the transition duration, so the callback runs only after the out phase
		// finishes.
		yield return new WaitForSeconds(0.5f);
		if (callback != null)
			callback();
		TaskManager.StartCoroutine(popupTransition.CoTransitionIn(0.5f));
		yield return new WaitForSeconds(0.5f);
		Scene.Unlock();		
	}
}
