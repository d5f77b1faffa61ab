/*
 * Starts an endless pulse that fades a sprite's alpha to 0.3 and back, each half taking gapTime
 * seconds. The sprite's instance id names the sequence, so the stop method can kill it.
 */
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public static class CommonAnimation
{
	public static void StartFadeInOutAnimation ( tk2dSprite obj , float gapTime = 1.0f ) 
	{
		obj.color = Color.white;
		Sequence seq = new Sequence(new SequenceParms().Loops(-1).Id(obj.GetInstanceID().ToString()));
		seq.Insert(0, HOTween.To(obj, gapTime, "color", new Color(1, 1, 1, 0.3f)));
		seq.Insert(gapTime , HOTween.To(obj, gapTime, "color", Color.white));
		seq.Play();
	}
	
	public static void StopFadeInOutAnimation ( tk2dSprite obj ) 
	{
		HOTween.Kill( obj.GetInstanceID().ToString() );
	}

}
