/*
 * While enabled, loops: wait a random delay between delayMin and delayMax, call Blink2 on the
 * object, then wait freq seconds.
 */
using UnityEngine;
using System.Collections;
using BMCommon;

public class AnimateBlink : MonoBehaviour {

	public float delayMin = 0f;
	public float delayMax = 2f;
	public float freq = 2;


	void OnEnable () {
		StartCoroutine ("CoAnimateBlink");
	}

	void OnDisable () {
		StopCoroutine ("CoAnimateBlink");
	}

	IEnumerator CoAnimateBlink () {
		while (true) {
			float delay = Random.Range(delayMin, delayMax);
			yield return new WaitForSeconds (delay);

			gameObject.Blink2(1, freq, 1.0f);
			yield return new WaitForSeconds(freq);
		}
	}
}
