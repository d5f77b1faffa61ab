/*
 * On Start, scales the background to cover the tk2dCamera's screen extents while keeping the
 * texture's aspect ratio. The overflowing dimension extends past the screen.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class BGStretch : MonoBehaviour {

	public tk2dCamera cam;

	void Start () {
		StretchScale();
	}

	void StretchScale() {
		var tex = this.GetComponent<Renderer>().sharedMaterial.mainTexture;
		Rect bounds = cam.ScreenExtents;

		float texRatio = (float) tex.width / (float) tex.height;
		float screenRatio = bounds.width / bounds.height;

		if (texRatio > screenRatio) {
			transform.localScale = new Vector3(bounds.height * texRatio, bounds.height, 1f);			
		} else {
			transform.localScale = new Vector3(bounds.width, bounds.width / texRatio, 1f);						
		}
	}
}
