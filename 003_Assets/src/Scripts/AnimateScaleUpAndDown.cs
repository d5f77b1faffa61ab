/*
 * Loops a pulse from the localScale captured in Awake up to upScale and back, with each half
 * lasting duration seconds.
 */
using UnityEngine;
using Holoville.HOTween;

public class AnimateScaleUpAndDown : MonoBehaviour {

	public Vector3 upScale = new Vector3(1.1f, 1.1f, 1f);
	public float duration = 0.45f;
	
	Sequence seq;

	Vector3 orgScale;
	
	void Awake () {
		orgScale = this.transform.localScale;
	}
	
	void OnEnable () {
		// Killing the old sequence and restoring the original scale keeps a re-enable from
		// starting mid-pulse.
		if (seq != null) seq.Kill ();
		
		transform.localScale = orgScale;
		
		ScaleUpAndDown ();
	}
	
	void OnDisable() {
		if (seq != null) seq.Kill ();
	}
	
	void ScaleUpAndDown() {
		
		seq = new Sequence(new SequenceParms().Loops(-1, LoopType.Restart));
		seq.Insert (0, HOTween.To (transform, duration, new TweenParms().Prop("localScale", upScale).Ease(EaseType.EaseOutQuad)));
		seq.Insert (duration, HOTween.To (transform, duration, new TweenParms().Prop("localScale", orgScale).Ease(EaseType.EaseOutQuad)));
		seq.Play ();
	}
}
