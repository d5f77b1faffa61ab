/*
 * Tells the player a package is locked and names the package to complete first. On entry it uses
 * the current package, or the first package when there is none, and shows that package's display
 * name. The description names the package whose name equals that package's unLockTarget. OK closes
 * the popup with true; the close button and escape close it with false.
 */
using UnityEngine;
using PriveLio.Diagnostics;
using System;

public class UnLockPackagePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;
    public tk2dTextMesh nameText;
    public tk2dTextMesh desc;
	#region IPopupWnd implementation
	private Data.Package data = null;
	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
        Debugger.Assert ( DataContainer<Data.Root>.Data.currentPackage != null, "currentPackage : null");
		data = DataContainer<Data.Root>.Data.currentPackage;
        data = (data != null) ? data : DataContainer<Data.Root>.Data.packages[0];

		nameText.text = data.display;
		nameText.Commit();
        nameText.SetTextScale(9);

        // The lookup compares names exactly, and the found package's display name fills the
        // description.
        int index = Array.FindIndex<Data.Package> ( DataContainer<Data.Root>.Data.packages, item => {
            return item.name.Equals(data.unLockTarget);
        });
        desc.text = string.Format("Complete the {0} package\nto play this package!", DataContainer<Data.Root>.Data.packages[index].display);
        desc.Commit();
	}

	public void OnLeavePopup()
	{
	}

	#endregion

    void OnClickOk() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("UnLockPackagePopup", true);
    }

    void OnClick_close() {
        BMSoundHelper.Play("se_btnclick");
        Scene.ClosePopup("UnLockPackagePopup", false);
    }

    void OnEscape () {
        Scene.ClosePopup("UnLockPackagePopup", false);
    }
}
