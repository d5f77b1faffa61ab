/*
 * After delay seconds, loops a bob: the object rises 0.1 units in local Y over duration, returns
 * to the position captured in Awake, then pauses 0.1 seconds.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;

public class AnimateUpAndDown : MonoBehaviour {

	public float delay = 0f;
	public float duration = 0.45f;
	
	Sequence seq;

	Vector3 orgPos;
	
	void Awake () {
		orgPos = this.transform.localPosition;
	}
	
	void OnEnable () {
		if (seq != null) seq.Kill ();
		
		// Resetting to orgPos stops a killed mid-bob tween from shifting the rest position.
		transform.localPosition = orgPos;
		
		StartCoroutine ("CoAnimateUpAndDown");
	}
	
	void OnDisable() {
		if (seq != null) seq.Kill ();

		// Stopping the coroutine too means a still-pending delay cannot build a sequence after
		// disable.
		StopCoroutine ("CoAnimateUpAndDown");
	}

	IEnumerator CoAnimateUpAndDown() {
		yield return new WaitForSeconds (delay);
		
		seq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));
		seq.Insert (0, HOTween.To (transform, duration, new TweenParms().Prop("localPosition", new Vector3(orgPos.x, orgPos.y + 0.1f, orgPos.z)).Ease(EaseType.EaseOutQuad)));
		seq.Insert (duration, HOTween.To (transform, duration, new TweenParms().Prop("localPosition", new Vector3(orgPos.x, orgPos.y, orgPos.z)).Ease(EaseType.EaseOutQuad)));
		seq.AppendInterval (0.1f);
		seq.Play ();
	}
}
