/*
 * Shows one coloured cell of a piece and, once isClear is set, animates it flying off with a
 * random spin and a gravity-like fall each frame. SetData resets that animation state and picks
 * the sprite; DoDataExchange then disables the collider of boxes not tagged _box and randomises
 * the launch velocity.
 */
using System;
using UnityEngine;
using PriveLio.Diagnostics;
using BMCommon;

public class BoxWidgetHandler : MonoBehaviour, IWidget
{
	public tk2dSprite sprite;
	public BoxCollider boxCollider;
	public GameObject shadow;
	public GameObject outline;

	private float time;

	public bool isClear;

	/// <summary>
	/// SetData indexes this table by colour, so a colour index must be below 14.
	/// </summary>
	public static string[] BlockName = new string[] {
		"block_pink", 
		"block_sky", 
		"block_yellow", 
		"block_green", 
		"block_orange", 
		"block_purple",
		"block_brown",
		"block_mint",
		"block_water",
		"block_violet",
		"block_gold",
		"block_red",
		"block_grey",
		"block_black",
	};

	private bool spinStarted;
	private float g = -0.1f;

	private Vector3 velocity = Vector3.one;

	void Update()
	{
		if (!this.isClear)
			return;

		//보이는 영역 밖이면 
		if (gameObject.transform.localPosition.y < -20f)	
			return;

		if (!spinStarted)
		{
			this.gameObject.Rotate((UnityEngine.Random.Range(0, 2) != 0) ? 960f : -960f, 2f);
			spinStarted = true;
		}
		
		time += Time.deltaTime;

		// g is negative, so the upward speed drops by a growing amount each frame; movement stops
		// once the box is below local y -20.
		velocity.y += g * time;

		gameObject.transform.localPosition += velocity * time;
	}

	public void SetData(int index, bool isShadow = false, bool isInitBlock = false)
	{
		Debugger.Assert(index >= 0, "BoxWidgetHandler index >= 0");
		
		Holoville.HOTween.HOTween.Complete(gameObject.transform);
		
		transform.eulerAngles = Vector3.zero;
		time = 0f;
		velocity = Vector3.one;
		spinStarted = false;

		this.isClear = false;

		sprite.spriteName = BlockName[index];

		if (isShadow)
		{
			Color c = sprite.color;
			c.a = 0.4f;
			sprite.color = c;
		}

		if (isInitBlock)
		{
			sprite.spriteName = "block_blank";
		}

		DoDataExchange();
	}

	public void DoDataExchange()
	{
		//힌트가 아니면 
		if (!gameObject.CompareTag("_box"))
			boxCollider.size = Vector3.zero;

		velocity = new Vector3(UnityEngine.Random.Range(-0.4f, 0.4f), UnityEngine.Random.Range(0.5f, 1f), 0);
	}
}
