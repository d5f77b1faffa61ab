/*
 * Lets the player pick a visual theme from a set of CTheme buttons. SetBtn marks as selected the
 * button whose ThemeName matches BMThemeHelper.ThemeName.
 */
using UnityEngine;
using Holoville.HOTween;
using GalriZo;
using PriveLio.Diagnostics;

public class ThemePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;
    [SerializeField]
	private CTheme[] themes;

    #region IPopupWnd Members

    public void DoDataExchange() {
        
    }

    public void OnEnterPopup(object param) {
        SetBtn();
    }

    public void OnLeavePopup() {
    }

    #endregion

	private void SetBtn()
	{
		for ( int i = 0; i < themes.Length; i++)
			themes[i].SetTheme( themes[i].ThemeName.Equals( BMThemeHelper.ThemeName));
	}

	private void ChangeTheme( string _themeName)
	{
		BMThemeHelper.ThemeName = _themeName;

		// Saving at once keeps the choice in PlayerPrefs under "THEME_NAME".
		PlayerPrefs.SetString ( "THEME_NAME", BMThemeHelper.ThemeName);
		PlayerPrefs.Save();

        SingletonMonoBehaviour<Director>.Instance.BGMSetting(false);
        SingletonMonoBehaviour<Director>.Instance.ConserveBatterySetting ();
	}

	#region CALL_BACK

    void OnClickClose() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup ( "ThemePopup");
    }

    void OnEscape() {
        OnClickClose ();
    }

	/// <summary>
	/// The clicked object's name serves as the theme name. The choice is logged and the Director's
	/// theme animation runs even when that theme is already active.
	/// </summary>
	void OnClickThemes( tk2dUIItem _item)
	{
		Debugger.Assert ( _item != null);

		DWATTHelper.logEvent("SelectTheme", _item.gameObject.name);

		SingletonMonoBehaviour<Director>.Instance.ActiveThemeAnimationItem(true);

		// Picking the current theme stops here, so nothing is saved and the Director settings are
		// not reapplied.
		if ( BMThemeHelper.ThemeName.Equals ( _item.gameObject.name) == true)
			return;
		
		ChangeTheme( _item.gameObject.name);
        
		SetBtn();
	}

	#endregion
}
