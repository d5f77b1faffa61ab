/*
 * Keeps ten sprite particles drifting across the camera's view in an endless loop, driven by
 * HOTween. In rising mode they come up from below the bottom edge; otherwise they fall downward.
 * Enabling the component measures the view, creates the particles, and gives each one a looping
 * move tween and an incremental spin tween. Disabling kills those tweens by their instance-ID keys
 * and destroys the particles. A particle's random scale sets its size, opacity, travel time and
 * spin together.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ParticleAnimation : MonoBehaviour{
	
	public Camera cam;

	[SerializeField]
	GameObject prefabParticle;

	[SerializeField]
	string particleSpriteName;

	/// <summary>
	/// Holds every particle this component created. StopAnimation walks this list and then empties
	/// it, so a later enable starts fresh instead of piling up particles.
	/// </summary>
	List<GameObject> particleList = new List<GameObject>();

	float startY = -10.0f;

	float endY = 10.0f;

	float leftX = -10f;
	float rightX = 10f;

	[SerializeField]
	bool isRisingAnimation = true;

	void OnEnable(){
		StartAnimation ();
	}

	void OnDisable(){
		StopAnimation ();
	}

	public void StartAnimation(){
		// pointA is the world point of the screen's bottom-left corner, so pointB is that corner's
		// offset from the camera. Example: with pointB = (-8, -5) in rising mode, startY is -6.5,
		// endY is 7.5 and x spans -8 to 8, so particles start just out of view.
		Vector3 pointA = cam.GetComponent<Camera> ().ScreenToWorldPoint (Vector3.zero);
		Vector3 pointB = pointA - cam.gameObject.transform.position;

		if (isRisingAnimation) {
			startY = -Mathf.Abs (pointB.y) - 1.5f;
		} else {
			startY = -Mathf.Abs (pointB.y);
		}

		endY = Mathf.Abs (startY) + 1f;
		leftX = -Mathf.Abs (pointB.x);
		rightX = Mathf.Abs (leftX);

		for (int i = 0; i < 10; i++) {
			CreateParticle ();
		}
	}

	public void StopAnimation(){
		// Each particle's tweens are killed before its object is destroyed, so HOTween stops
		// driving the transform.
		foreach (GameObject particle in particleList) {
			StopTween (particle);
			Destroy (particle);	
		}
		particleList.Clear ();
	}

	void CheckParticle(){
		foreach (GameObject particle in particleList) {
			if (particle.transform.localPosition.y >= endY || particle.transform.localPosition.y <= startY) {
				StartTween (particle);
				return;
			}
		}
	}

	void CreateParticle(){
		GameObject particle = Instantiate (prefabParticle);
		particleList.Add (particle);
		particle.transform.parent = this.transform;
		particle.transform.localPosition = new Vector3 (0, startY, 3);

		StartTween (particle);
	}

	void StartTween(GameObject particle){
		float positionX = Random.Range (leftX, rightX);
		// Falling mode swaps the ends, so particles travel from endY down to startY.
		float startY_temp = isRisingAnimation == true ? startY : endY;
		float endY_temp = isRisingAnimation == true ? endY : startY;

		particle.transform.localPosition = new Vector3 (positionX, startY_temp, 3);
		// With int arguments, Random.Range excludes the upper bound. Rotation is therefore a whole
		// degree from 0 to 359, and the sprite suffix is 1 to 4.
		particle.transform.eulerAngles = new Vector3 (0 ,0, Random.Range (0, 360));
		particle.GetComponent<tk2dSprite> ().spriteName = string.Format ("{0}_{1}", particleSpriteName, Random.Range (1, 5));


		float scale = 0;
		float speed = 0;
		if (isRisingAnimation) {
			scale = Random.Range (0.3f, 0.7f);

			particle.transform.localScale = Vector3.one * (scale + 0.3f);
			particle.GetComponent<tk2dSprite> ().color = new Color (1, 1, 1, scale);
		
			// This is the tween duration in seconds, so smaller, fainter particles move slower.
			// Rising scale 0.3 gives 24 s and 0.7 gives 16 s; falling scale 0.1 gives 37 s.
			speed = (20 - scale * 20) + 10;
		} else {
			scale = Random.Range (0.1f, 0.3f);

			particle.transform.localScale = Vector3.one * (scale + 0.7f);
			particle.GetComponent<tk2dSprite> ().color = new Color (1, 1, 1, scale + 0.4f);

			speed = (30 - scale * 30) + 10;
		}

		// Loops(-1) repeats forever, snapping back to the start each pass. The Id string lets
		// StopTween find the tween, and the delay is a whole 0 or 1 second. Each completed pass
		// picks a new sprite variant.
		HOTween.To (particle.transform, speed, new TweenParms ().Prop ("localPosition", new Vector3 (particle.transform.localPosition.x, endY_temp, particle.transform.localPosition.z))
			.Ease (EaseType.Linear)
			.Loops (-1)
			.Id (particle.GetInstanceID () + "move")
			.Delay (Random.Range (0, 2))
			.OnStepComplete (delegate(TweenEvent data) {
			if(data.parms[0] != null) ((GameObject)data.parms[0]).GetComponent<tk2dSprite> ().spriteName = string.Format ("{0}_{1}", particleSpriteName, Random.Range (1, 5));
		},new object[]{particle})
			.OnUpdate (delegate(TweenEvent Data) {
				if(!isRisingAnimation)
				{
					if(Data.parms[0] != null)
					{
						Transform transformTemp = ((GameObject)Data.parms[0]).transform;
						if(transformTemp.localPosition.x >= (float)Data.parms[1] + 3)
						{
							transformTemp.Translate(-0.5f,  0f, 0f);
						}else if(transformTemp.localPosition.x < (float)Data.parms[1] + 3)
						{
							transformTemp.Translate(0.5f,  0f, 0f);
						}
					}
				}
			},new object[]{particle, leftX})
		);

		// Incremental loops add this angle on every pass, so the spin keeps accumulating. The sign
		// is random and the size is 1/scale degrees; for example, rising scale 0.5 turns 2 degrees
		// every 15 seconds.
		float rotationDirection = (Random.Range(0,2) == 0 ? -1.0f : 1.0f) * (1 / scale);
		float rotationSpeed = 0f;
		if (isRisingAnimation) {
			rotationSpeed = 30 - scale * 30;
		} else {
			rotationSpeed = 15 - scale * 15;
		}

		HOTween.To(particle.transform, rotationSpeed, new TweenParms().Prop ("eulerAngles",  new Vector3(0 , 0, particle.transform.eulerAngles.z + rotationDirection))
				.Ease (EaseType.Linear)
				.Loops(-1, LoopType.Incremental)
				.Id(particle.GetInstanceID() + "rotate")
		);
	}

	/// <summary>
	/// These keys must match the Id strings set in StartTween.
	/// </summary>
	void StopTween(GameObject particle){
		HOTween.Kill(particle.GetInstanceID() + "move");
		HOTween.Kill(particle.GetInstanceID() + "rotate");
	}
}
