/*
 * Runs the package selection scene, which lays packages out as vertical lists on two horizontal
 * pages. Free packages go on page 0 and iap packages on page 1; in rotate mode, only free rotate
 * packages appear on page 0. Each OnEnterScene rebuilds every widget and restores the scroll state
 * kept in static fields, which OnLeaveScene saves. The scroll callbacks keep the arrows, page
 * indicators, edge shadows and unlock animations in step with the current page.
 */
using System.Collections.Generic;

using UnityEngine;

public class PackageSceneHandler : MonoBehaviour, IGameScene, IScrollLevel, IHandlerBase, IScrollPage
{
    [SerializeField]
    private tk2dCamera cam;
    [SerializeField]
    private GameObject curtain;

    /// <summary>
    /// Holds every package widget on both pages; OnEnterScene destroys and rebuilds it each time,
    /// and SetUnLockAnimation walks all of it.
    /// </summary>
    List<PackageWidgetHandler> widgets = new List<PackageWidgetHandler>();

    public GameObject pageContents0;
    public GameObject pageContents1;
    public tk2dUIScrollPage pageX;
    public tk2dUIScrollableArea[] pageArea;

    public tk2dUIItem ScrollAreaXAxis;

    public GameObject topMask;
    public GameObject bottomMask;
    public GameObject arrowRight;
    public GameObject arrowLeft;

    public GameObject topShadowLimit;
    public GameObject bottomShadowLimit;

    public GameObject bottom;

    public tk2dTextMesh starCount;
    public tk2dTextMesh title1;

    public tk2dSprite[] pageIcon;

    bool isRotatePackage;
    int currentPage;

    /// <summary>
    /// Static, so the last horizontal page and each mode's vertical scroll position survive this
    /// handler being recreated between scene visits.
    /// </summary>
    static int pageValue = 0;

    static float rotateYValue;
    static float basicYValue;

    #region IGameScene implements

    public void DoDataExchange() { }

    public void OnEnterScene(object param)
    {
        if (Scene.IsPopupOpen("SettingPopup"))
        {
            Scene.ClosePopup("SettingPopup");
        }

        // The entry parameter must be a boxed bool, or this cast throws; true selects rotate mode.
        isRotatePackage = (bool)param;

        UnLockReporter.starCount = DataContainer<Data.Root>.Data.StarCount();

        foreach (PackageWidgetHandler widget in widgets)
        {
            Destroy(widget.gameObject);
        }
        widgets.Clear();

        BlockBannerAnchor.SetBottomPosition(bottomMask, bottom);
        // Computed before the lists are built because it sets the vertical gap between widgets.
        widgetInterval = BlockBannerAnchor.GetWidgetInterval(topMask, bottomMask, originalwidgetInterval);

        SetStarCount(UnLockReporter.starCount);
        CreatePackageList();

        // Rotate mode builds only page 0, so horizontal scrolling, arrows and page indicators are
        // switched off and the view is pinned to page 0.
        if (isRotatePackage)
        {
            arrowRight.SetActive(false);
            arrowLeft.SetActive(false);
            for (int i = 0; i < pageIcon.Length; ++i)
            {
                pageIcon[i].gameObject.SetActive(false);
            }
            pageX.GetComponent<tk2dUIScrollableArea>().enabled = false;
            pageX.ChangePage(0, false, 0.5f);
            title1.text = "Rotate";
            pageArea[0].Value = rotateYValue;
        }
        else
        {
            CreateMorePackageList();
            SetUnLockAnimation();
            pageX.GetComponent<tk2dUIScrollableArea>().enabled = true;
            // Basic mode builds both pages and returns to the page last recorded by SetPage.
            pageX.ChangePage(pageValue, false, 0.5f);
            title1.text = "Basic";
            pageArea[0].Value = basicYValue;
        }

        SetArrow();
        SetPage();

        // A tk2d text mesh needs Commit to rebuild after its text changes.
        title1.Commit();
    }
    public void OnLeaveScene()
    {
        // Stores page 0's vertical scroll into the current mode's slot, which OnEnterScene
        // restores next time.
        if (isRotatePackage)
        {
            rotateYValue = pageArea[0].Value;
        }
        else
        {
            basicYValue = pageArea[0].Value;
        }
    }

    #endregion

    #region IScrollLevel implements

    public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        PriveLio.Diagnostics.Debugger.Assert(scrollPage != null, "PackageSceneHandler OnChangedPage");
        PriveLio.Diagnostics.Debugger.Assert(page != null, "PackageSceneHandler OnChangedPage");
        SetArrow();
        SetPage();
        SetUnLockAnimation();
        // currentPage has to be updated before ScrollYCallBack, which reads that page's scroll
        // state.
        currentPage = pageIndex;
        ScrollYCallBack();
    }

    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        PriveLio.Diagnostics.Debugger.Assert(scrollPage != null, "PackageSceneHandler OnUpdatePage");
        PriveLio.Diagnostics.Debugger.Assert(page != null, "PackageSceneHandler OnUpdatePage");
        // Clamps the page's vertical scroll to 0..1, undoing any overscroll; pageIndex must be a
        // valid index into pageArea.
        if (pageArea[pageIndex].Value <= 0)
        {
            pageArea[pageIndex].Value = 0;
        }
        else if (pageArea[pageIndex].Value >= 1)
        {
            pageArea[pageIndex].Value = 1;
        }
    }

    public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
    {
        PriveLio.Diagnostics.Debugger.Assert(scrollPage != null, "PackageSceneHandler OnUpdateLevel");
        PriveLio.Diagnostics.Debugger.Assert(level != null, "PackageSceneHandler OnUpdateLevel");
        // Reports false for every level.
        enable = false;
    }

    #endregion

    float originalwidgetInterval = 4;
    float widgetInterval = 4;

    bool CreatePackageList()
    {
        // Widgets start 2 units below topMask, in the current scene's local space, at z -1, and
        // each next one moves widgetInterval lower. With topMask at y 8 and an interval of 4,
        // widgets sit at 6, 2, -2 and so on.
        Vector3 position = Vector3.zero;
        Vector3 localposition = Scene.CurrentScene().transform.InverseTransformPoint(topMask.transform.position);
        position.y = localposition.y;
        position.z = -1f;
        position.y -= 2;

        List<PackageWidgetHandler> tmpWidget = new List<PackageWidgetHandler>();

        // A package is listed only if it is not daily, its updateNumber does not exceed the
        // build's, it has no iap id, and its rotate flag matches the current mode.
        for (int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++)
        {
            // Daily Mission은 리스트에 나타나지 않는다.
            if (DataContainer<Data.Root>.Data.packages[i].isDaily)
                continue;

            // 업데이트 넘버가 지금보다 높으면 생성하지 않는다.
            if (DataContainer<Data.Root>.Data.packages[i].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
                continue;

            // Free Package가 아닌 경우 생성하지 않는다.
            if (string.IsNullOrEmpty(DataContainer<Data.Root>.Data.packages[i].iap) == false)
                continue;

            if (isRotatePackage)
            {
                if (DataContainer<Data.Root>.Data.packages[i].isRotateMode == false)
                    continue;
            }
            else
            {
                if (DataContainer<Data.Root>.Data.packages[i].isRotateMode == true)
                    continue;
            }

            var widget = Widget.Create<PackageWidgetHandler>();
            widget.transform.parent = pageContents0.transform;
            widget.transform.localPosition = position;
            position.y -= widgetInterval;
            widget.transform.localScale = Vector3.one;
            // Prefixes the object name with the package index padded to three digits; index 7
            // gives "007." before the original name.
            widget.gameObject.name = string.Format("{0:D3}.{1}", i, widget.gameObject.name);

            widget.SetData(DataContainer<Data.Root>.Data.packages[i]);
            widgets.Add(widget);
            tmpWidget.Add(widget);

            var deco = BMPool.GetItem<PackageDeco>("PackageDeco");
            deco.transform.parent = widget.transform;
            deco.transform.localPosition = Vector3.back * 0.1f;
            // The decoration variant cycles on the index in the full package array, so skipped
            // packages still advance it: with RepeatCount 3, index 4 uses variant 1.
            deco.SetDecoration(i % deco.RepeatCount);
        }

        // Bounds start as a zero-size box at pageContents0, so that point always counts. With no
        // widgets, ContentLength comes out as just the 1.5 margin.
        Bounds bounds = new Bounds(pageContents0.transform.position, Vector3.zero);
        for (int i = 0; i < tmpWidget.Count; i++)
            bounds.Encapsulate(tmpWidget[i].GetComponent<Renderer>().bounds);

        pageArea[0].ContentLength = bounds.size.y + (1.5f);

        // Visible length is the distance from the scene origin up to topMask plus the distance
        // down to bottomMask.
        pageArea[0].VisibleAreaLength = Mathf.Abs(localposition.y) + Mathf.Abs(bottomMask.transform.localPosition.y);

        return true;
    }

    /// <summary>
    /// Builds page 1 with the same placement as page 0, but keeps only non-rotate packages that
    /// have an iap id. Its content length is measured from the rendered bounds of pageContents1.
    /// </summary>
    bool CreateMorePackageList()
    {
        Vector3 position = Vector3.zero;
        Vector3 localposition = Scene.CurrentScene().transform.InverseTransformPoint(topMask.transform.position);
        position.y = localposition.y;
        position.z = -1f;
        position.y -= 2;

        for (int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++)
        {
            // Daily Mission은 리스트에 나타나지 않는다.
            if (DataContainer<Data.Root>.Data.packages[i].isDaily)
                continue;

            // 업데이트 넘버가 지금보다 높으면 생성하지 않는다.
            if (DataContainer<Data.Root>.Data.packages[i].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
                continue;

            // Free Package인 경우 생성하지 않는다.
            if (string.IsNullOrEmpty(DataContainer<Data.Root>.Data.packages[i].iap) == true)
                continue;

            if (DataContainer<Data.Root>.Data.packages[i].isRotateMode == true)
                continue;

            var widget = Widget.Create<PackageWidgetHandler>();
            widget.transform.parent = pageContents1.transform;
            widget.transform.localPosition = position;
            position.y -= widgetInterval;
            widget.transform.localScale = Vector3.one;
            widget.gameObject.name = string.Format("{0:D3}.{1}", i, widget.gameObject.name);

            widget.SetData(DataContainer<Data.Root>.Data.packages[i]);
            widgets.Add(widget);

            var deco = BMPool.GetItem<PackageDeco>("PackageDeco");
            deco.transform.parent = widget.transform;
            deco.transform.localPosition = Vector3.back * 0.1f;
            deco.SetDecoration(i % deco.RepeatCount);
        }

        pageArea[1].ContentLength = Scene.GetRenderBound(pageContents1.gameObject).size.y + (1.5f);

        pageArea[1].VisibleAreaLength = Mathf.Abs(localposition.y) + Mathf.Abs(bottomMask.transform.localPosition.y);

        return true;
    }

    void SetStarCount(int count)
    {
        PriveLio.Diagnostics.Debugger.Assert(count >= 0, "PackageSceneHandler count >= 0");

        // Concatenating with string.Empty turns the count into text.
        starCount.text = string.Empty + count;
        starCount.Commit();
    }

    void OnClick_Form_back()
    {
        BMSoundHelper.Play("se_btnclick");

        Scene.ChangeTo("IntroScene");
    }

    void OnClickRight()
    {
        BMSoundHelper.Play("se_btnclick");
        pageX.GoToNextPage();
    }

    void OnClickLeft()
    {
        BMSoundHelper.Play("se_btnclick");
        pageX.GoToPrevPage();
    }

    void SetArrow()
    {
        // Assumes two pages: page 0 shows only the right arrow, and any other page shows only the
        // left.
        if (isRotatePackage)
        {
            arrowRight.SetActive(false);
            arrowLeft.SetActive(false);
        }
        else if (pageX.PageIndex == 0)
        {
            arrowRight.SetActive(true);
            arrowLeft.SetActive(false);
        }
        else
        {
            arrowRight.SetActive(false);
            arrowLeft.SetActive(true);
        }
    }

    void SetPage()
    {      
        if (isRotatePackage)
        {
            for (int i = 0; i < pageIcon.Length; i++)
            {
                pageIcon[i].gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < pageIcon.Length; i++)
            {
                pageIcon[i].gameObject.SetActive(true);
                if (pageX.PageIndex == i)
                {
                    pageIcon[i].spriteName = "indicator_on";
                }
                else
                {
                    pageIcon[i].spriteName = "indicator_off";
                }

            }

            // Only basic mode records the page, so rotate mode never overwrites the remembered
            // basic page.
            if (isRotatePackage == false)
            {
                pageValue = pageX.PageIndex;
            }           
        }       
    }

    public void OnClick_package(PackageWidgetHandler package)
    {
        PriveLio.Diagnostics.Debugger.Assert(package != null && package.data != null, "PackageSceneHandler OnClick_package");

        BMSoundHelper.Play("se_btnclick");
        // Falls back to the first package when none is passed. While IsEnableCheat is set, locks
        // are ignored and the level scene opens directly.
        DataContainer<Data.Root>.Data.currentPackage = (package == null) ? DataContainer<Data.Root>.Data.packages[0] : package.data;

        bool isCheat = PriveLio.Profile.IsEnableCheat;
        if (isCheat == false && DataContainer<Data.Root>.Data.currentPackage.record.isLocked == true)
        {
            // A locked package with an iap value opens the purchase popup, whose callback rebuilds
            // this scene in the same mode whatever the result. Otherwise the plain unlock popup is
            // queued.
            if (DataContainer<Data.Root>.Data.currentPackage.iap != null)
            {
                Scene.QueuePopup("IapUnLockPackagePopup", null, (object isOK) =>
                {
                    OnEnterScene(isRotatePackage);
                });
            }
            else
            {
                Scene.QueuePopup("UnLockPackagePopup");
            }
        }
        else
        {
            Scene.ChangeTo("LevelScene");
        }
    }

    void OnEscape()
    {
        // Same as the back button, without the click sound.
        Scene.ChangeTo("IntroScene");
    }

    void ScrollYCallBack()
    {
        // Both shadows start visible. With Value 0.5, content 20 and a visible length of 15, both
        // stay on. Value 0.01 hides the top one, and content shorter than the view always hides
        // the bottom one.
        bool isTopShadowLimit = true;
        bool isBottomShadowLimit = true;

        // 0이 맨 윗부분
        if (pageArea[currentPage].Value < 0.025f)
        {
            isTopShadowLimit = false;
        }
        // 1이 맨 아랫부분
        else if (pageArea[currentPage].Value > 0.975f)
        {
            isBottomShadowLimit = false;
        }

        // 리스트가 부족하면 오버 하단 부족
        if (pageArea[currentPage].ContentLength < pageArea[currentPage].VisibleAreaLength)
        {
            isBottomShadowLimit = false;
        }

        topShadowLimit.SetActive(isTopShadowLimit);
        bottomShadowLimit.SetActive(isBottomShadowLimit);
    }

    void SetUnLockAnimation()
    {       
        // Runs only on page 1, but calls UnLockAnimation on every widget, including those on page
        // 0.
        if (pageX.PageIndex == 1)
        {
            for (int i = 0; i < widgets.Count; i++)
            {
                widgets[i].UnLockAnimation();
                
            }
        }
    }
}
