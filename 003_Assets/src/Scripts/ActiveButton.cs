/*
 * Extension that tints a tk2dSprite white or half grey and toggles its collider to match. A null
 * sprite is ignored.
 */
using UnityEngine;

public static class ActiveButton
{
	static readonly Color ACTIVE		= new Color(1f, 1f, 1f);
	static readonly Color DEACTIVE		= new Color(0.5f, 0.5f, 0.5f);

	public static void EnableButtonColor(this tk2dSprite sprite, bool enable) {

		if (sprite == null) return;
		
		sprite.color = !enable? DEACTIVE : ACTIVE;
		Collider collider = sprite.GetComponent<Collider>();
		collider.enabled = enable;
	}
}
