/*
 * Drives a two-sided tk2d score panel with names, country flags and a row of trophy sprites per
 * player. ResetBoard blanks both sides and hides the flags, the Set methods fill and show them,
 * and UpdateTrophy repaints the trophy rows from each side's win count.
 */
using UnityEngine;

public class ScoreBoardCtrl : MonoBehaviour 
{
	[SerializeField]	tk2dSprite[] myTrophy;
	[SerializeField]	tk2dSprite[] oppTrophy;

	[SerializeField]	tk2dTextMesh myName;
	[SerializeField]	tk2dTextMesh oppName;

	[SerializeField]	tk2dSprite myFlag;
	[SerializeField]	tk2dSprite oppFlag;

	public void SetPlayerInfo( MultiPlaySceneHandler.MatchUser _me)
	{
		myName.text = "me";

		myFlag.gameObject.SetActive(true);
		myFlag.spriteName = _me.countryCode;
	}

	public void SetOpponentInfo( MultiPlaySceneHandler.MatchUser _opp)
	{
		float baseScale = 0.5f;

		oppName.text = _opp.name;
		// Longer names shrink by 0.01 per extra character from a 0.5 base; e.g. an 11-character
		// name gives 0.5 - 10 * 0.01 = 0.4.
		oppName.scale = Vector3.one * (baseScale - (oppName.text.Length -1) * 0.01f);

		oppFlag.gameObject.SetActive(true);
		oppFlag.spriteName = _opp.countryCode;
	}

	public void UpdateTrophy( int _me, int _opp)
	{

		// Win counts are capped at 2, so at most slots 0 and 1 show a win; e.g. with _me = 1 and
		// three sprites, the slots become win, play, empty.
		if( _me > 2 )		_me = 2;
		if( _opp > 2)		_opp = 2;

		for( int i = 0; i < myTrophy.Length; i ++)
		{
			if( i < _me )
			{
				myTrophy[i].spriteName = "icn_trophy_win";
			}
			else if( i == _me)
			{
				myTrophy[i].spriteName = "icn_trophy_play";
			}
			else
			{
				myTrophy[i].spriteName = "icn_trophy_empty";	
			}
		}

		for( int i = 0; i < oppTrophy.Length; i ++)
		{
			if( i < _opp )
			{
				oppTrophy[i].spriteName = "icn_trophy_win";
			}
			else if( i == _opp)
			{
				oppTrophy[i].spriteName = "icn_trophy_play";
			}
			else
			{
				oppTrophy[i].spriteName = "icn_trophy_empty";	
			}
		}
	}

	public void ResetBoard()
	{
		myName.text = string.Empty;
		oppName.text = string.Empty;

		myFlag.gameObject.SetActive(false);
		oppFlag.gameObject.SetActive(false);

		for( int i = 0; i < myTrophy.Length; i ++)
		{
			myTrophy[i].spriteName = "icn_trophy_empty";
			oppTrophy[i].spriteName = "icn_trophy_empty";
		}
	}
}
