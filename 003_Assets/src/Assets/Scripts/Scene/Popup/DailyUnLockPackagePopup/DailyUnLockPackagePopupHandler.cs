/*
 * Shows how many more stars are needed to reach the Director's daily unlock threshold.
 */
using UnityEngine;

#region Unused Namespaces
#endregion

using PriveLio.Diagnostics;

public class DailyUnLockPackagePopupHandler : MonoBehaviour, IPopupWnd
{
	#region Public Members
	public void DoDataExchange()
	{
	}
    public void OnEnterPopup(object param)
    {
		// The count is the threshold minus the current stars; for example, a threshold of 30 with
		// 12 stars shows "18".
		starCount.text = string.Format("{0}", SingletonMonoBehaviour<Director>.Instance.dailyUnlockCount - DataContainer<Data.Root>.Data.StarCount ());
        starCount.Commit();
    }

    public void OnLeavePopup()
    {
    }
    #endregion

    #region Private Members
    private void OnClickOK()
    {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("DailyUnLockPackagePopup");

    }

    private void OnEscape()
    {
        Scene.ClosePopup("DailyUnLockPackagePopup");
    }
    #endregion

    #region Public Variables
	public tk2dTextMesh starCount;
	#endregion

	#region Private Variables
	[SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;
	#endregion
}
