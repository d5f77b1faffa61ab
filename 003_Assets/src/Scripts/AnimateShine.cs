/*
 * While enabled, spins the object about Z without end. Each tween turns it a further 90 degrees
 * relative to its current rotation over eight seconds, and the next tween starts once it
 * completes.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using System.Collections;

public class AnimateShine : MonoBehaviour {

	void OnEnable () {
		StartCoroutine ("CoAnimateShine");
	}

	void OnDisable () {
		StopCoroutine ("CoAnimateShine");
	}

	IEnumerator CoAnimateShine () {
		float animateSec = 8f;
		
		while (true) {
			if (!gameObject.activeSelf)
				break;

			TweenParms parms = new TweenParms ().Prop ("localRotation", new PlugQuaternion (new Vector3 (0f, 0f, 90f), EaseType.Linear, true).Beyond360 ());
			
			yield return StartCoroutine (HOTween.To (transform, animateSec, parms).WaitForCompletion ());
		}
	}
}
