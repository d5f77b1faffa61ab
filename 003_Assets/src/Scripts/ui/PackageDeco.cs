/*
 * Toggles themed package decorations and reports how many times a theme's decoration repeats: 4
 * for christmas, 3 for easter, otherwise 1.
 */
using UnityEngine;

public class PackageDeco : BMRecycler
{
	public GameObject[] decorations;		// 0 = lock, 1 = basic, 2 = premium, 3 = rotate
	
	public int RepeatCount
	{
		get {
			if (BMThemeHelper.ThemeName.Equals("christmas"))
				return 4;
			else if (BMThemeHelper.ThemeName.Equals("easter"))
				return 3;
			return 1;
		}
	}

	public void SetDecoration(int index)
	{
		// An index outside the array hides every decoration.
		for (int i = 0; i < decorations.Length; i++)
			decorations[i].SetActive(index == i);
	}
}
