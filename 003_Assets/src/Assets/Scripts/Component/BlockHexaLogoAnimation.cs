/*
 * Plays an intro animation that grows the logo parts from zero scale each time the object is
 * enabled. Disabling the object, or enabling it again, snaps any running sequence to its end
 * state. The sequence is found by its string id.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;


public class BlockHexaLogoAnimation : MonoBehaviour 
{
	public GameObject block;
	public GameObject hexapuzzle;
	public GameObject hexablue;
	public GameObject hexagreen;
	public GameObject hexapink;


	void OnEnable ()
	{
		StartAnimateLogo();
	}

	void OnDisable ()
	{
		StopAnimateLogo();
	}
	

	void StartAnimateLogo()
	{
		// Completing any leftover sequence first stops two sequences from fighting over the same
		// transforms.
		StopAnimateLogo();

		block.transform.localScale = new Vector3(0, 0, 1);
		// Only Y starts at zero, so this part stretches open vertically instead of growing from a
		// point.
		hexapuzzle.transform.localScale = new Vector3(1, 0, 1);
		
		hexablue.transform.localScale = new Vector3(0, 0, 1);
		hexagreen.transform.localScale = new Vector3(0, 0, 1);
		hexapink.transform.localScale = new Vector3(0, 0, 1);

		Sequence seq = new Sequence(new SequenceParms().Id("BlockHexaLogoAnimation"));
		// Timeline: the block grows from 0.3 to 0.8 s, the small hexes start at 0.5, 0.6 and 0.7
		// s, and hexapuzzle starts as the block ends and finishes at 2.3 s.
		seq.Insert(0.3f, HOTween.To(block.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack)));
		seq.Insert(0.8f, HOTween.To(hexapuzzle.transform, 1.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutElastic)));


		seq.Insert(0.5f, HOTween.To(hexablue.transform, 0.25f, new TweenParms().Prop("localScale", Vector3.one)));
		seq.Insert(0.6f, HOTween.To(hexagreen.transform, 0.25f, new TweenParms().Prop("localScale", Vector3.one)));			
		seq.Insert(0.7f, HOTween.To(hexapink.transform, 0.25f, new TweenParms().Prop("localScale", Vector3.one)));		
		
		seq.Play();
	}

	void StopAnimateLogo()
	{
		HOTween.Complete("BlockHexaLogoAnimation");
	}
	
}
