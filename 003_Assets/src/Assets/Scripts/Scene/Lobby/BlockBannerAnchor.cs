/*
 * Computes world-space lobby layout values from the main camera. These are the bottom panel's Y,
 * placed above the banner ad unless IsRich is true, and an even widget spacing between two masks.
 * Screen size and banner height are measured on first use and cached for good.
 */
using UnityEngine;

public static class BlockBannerAnchor {
	
	const float ANDROID_NAVIGATIONBAR_HEIGHT = 0.6f;
	static bool isSet = false;
	
	static Vector2 screenSize = Vector2.zero;
	static float bannerHeightToWorldPointY = 0.0f;
	
	
	public static float GetBannerPositionY ()
	{
		if (isSet == false)
		{
			screenSize = GetScreenSize();
			int bannerheight = AdManager.GetBannerHeightInPixel();
			// Adding half the screen height turns the banner's pixel height into a world height
			// above the bottom edge, when the camera sits at y 0.
			bannerHeightToWorldPointY = (Camera.main.ScreenToWorldPoint(new Vector3(0, bannerheight, 0)).y + screenSize.y/2);
			bannerHeightToWorldPointY += ANDROID_NAVIGATIONBAR_HEIGHT;
			isSet = true;
		}
		
		bool isnotAdFree = (PriveLio.Store.UncleBill.IsRich == false);
		if (isnotAdFree)
			return -Mathf.Abs(screenSize.y) / 2 + bannerHeightToWorldPointY;
		else
			return -Mathf.Abs(screenSize.y) / 2 + ANDROID_NAVIGATIONBAR_HEIGHT;
	}
	
	static Vector2 GetScreenSize()
	{
		var bottomleft = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane));
		var topright = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, Camera.main.nearClipPlane));
		return new Vector2(topright.x - bottomleft.x, topright.y - bottomleft.y);
	}
	
	public static float GetWidgetInterval(GameObject topMask, GameObject bottomMask, float originalwidgetInterval)
	{
		Vector3 topMasklocalPosition = Scene.CurrentScene().transform.InverseTransformPoint(topMask.transform.position);
		float totalY = Mathf.Abs(topMasklocalPosition.y - 2f) +  Mathf.Abs(bottomMask.transform.localPosition.y);
		// Example: totalY 10 and interval 3 give count 3, so the method returns 10/4 = 2.5. The
		// result is always below the original interval.
		int intervalCount = (int) (totalY / originalwidgetInterval);
		return totalY / (intervalCount + 1);
	}
	
	public static void SetBottomPosition(GameObject bottomMask, GameObject bottom)
	{
		float bottomposition = GetBannerPositionY();
		// Bottom Mask 위치 잡기.
		Vector3 bottomMaskLocalPosition = bottomMask.transform.localPosition;
		// The mask sits 2 units above the panel, the same offset GetWidgetInterval subtracts from
		// the top mask.
		bottomMaskLocalPosition.y = bottomposition + 2f;
		bottomMask.transform.localPosition = bottomMaskLocalPosition;
		// Bottom Panel 위치 잡기.
		bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, bottomposition, bottom.transform.localPosition.z);
	}

}
