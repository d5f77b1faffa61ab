using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Pages along a horizontal tk2dUIScrollableArea, one shown at a time. Each page holds levelCount level slots
/// (the prefab levelWidget, in rows of columns), which the IScrollLevel above the pager (its scene or popup)
/// fills; its IScrollPage hears of page changes and updates.
/// </summary>
[RequireComponent(typeof(tk2dUIScrollableArea))]
public class tk2dUIScrollPage : MonoBehaviour
{
    public GameObject[] pages;
    public string levelWidget = "LevelWidget";
    public int levelCount = 20;
    public int columns = 4;
    public float levelSpacing = 2.5f;

    int pageIndex;

    #region Properties

    public int PageIndex
    {
        get { return pageIndex; }
    }

    /// <summary>Setting it makes or removes pages and fills them again.</summary>
    public int PageCount
    {
        get { return pages == null ? 0 : pages.Length; }
        set
        {
            GameObject[] resized = new GameObject[value];
            for (int p = 0; p < Mathf.Max(value, PageCount); p++)
            {
                if (p >= value)
                {
                    Destroy(pages[p]);
                }
                else if (p < PageCount && pages[p] != null)
                {
                    resized[p] = pages[p];
                }
                else
                {
                    resized[p] = new GameObject("page" + p);
                    resized[p].transform.SetParent(transform, false);
                }
            }
            pages = resized;
            pageIndex = System.Math.Clamp(pageIndex, 0, Mathf.Max(value - 1, 0));
            ShowPage();
            Invalidate();
        }
    }

    #endregion

    #region Paging

    /// <summary>Shows the page index, sliding the scroll there over duration if animated.</summary>
    public void ChangePage(int index, bool animated, float duration)
    {
        pageIndex = System.Math.Clamp(index, 0, Mathf.Max(PageCount - 1, 0));
        ShowPage();

        tk2dUIScrollableArea area = GetComponent<tk2dUIScrollableArea>();
        float value = PageCount > 1 ? (float)pageIndex / (PageCount - 1) : 0f;
        HOTween.Kill(area);
        if (animated && duration > 0f)
        {
            HOTween.To(area, duration, "Value", value);
        }
        else
        {
            area.Value = value;
        }

        IScrollPage client = Client<IScrollPage>();
        if (client != null && PageCount > 0)
        {
            client.OnChangedPage(this, pages[pageIndex], pageIndex);
        }
    }

    public void GoToNextPage()
    {
        if (pageIndex < PageCount - 1)
        {
            ChangePage(pageIndex + 1, true, 0.5f);
        }
    }

    public void GoToPrevPage()
    {
        if (pageIndex > 0)
        {
            ChangePage(pageIndex - 1, true, 0.5f);
        }
    }

    /// <summary>Asks the client to fill every level slot of every page (a slot it does not enable is hidden).</summary>
    public void Invalidate()
    {
        IScrollLevel levels = Client<IScrollLevel>();
        IScrollPage client = Client<IScrollPage>();
        for (int p = 0; p < PageCount; p++)
        {
            for (int i = 0; levels != null && i < levelCount; i++)
            {
                GameObject level = Slot(p, p * levelCount + i);
                bool enable;
                levels.OnUpdateLevel(this, level, p, p * levelCount + i, out enable);
                level.SetActive(enable);
            }
            if (client != null)
            {
                client.OnUpdatePage(this, pages[p], p);
            }
        }
    }

    #endregion

    #region Implementation

    void ShowPage()
    {
        for (int p = 0; p < PageCount; p++)
        {
            pages[p].SetActive(p == pageIndex);
        }
    }

    // The level slot of that index on page p, made from the prefab levelWidget the first time.
    GameObject Slot(int p, int index)
    {
        string slotName = string.Format("{0:D3}.{1}", index, levelWidget);
        Transform page = pages[p].transform;
        for (int c = 0; c < page.childCount; c++)
        {
            if (page.GetChild(c).name == slotName)
            {
                return page.GetChild(c).gameObject;
            }
        }

        GameObject level = Instantiate(Resources.Load<GameObject>(levelWidget));
        int i = index - p * levelCount;
        level.name = slotName;
        level.transform.SetParent(page, false);
        level.transform.localPosition = new Vector3((i % columns - (columns - 1) / 2f) * levelSpacing, -(i / columns) * levelSpacing, 0f);
        return level;
    }

    // The nearest IScrollPage or IScrollLevel at or above the pager.
    T Client<T>() where T : class
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            T client = t.GetComponent<T>();
            if (client != null)
            {
                return client;
            }
        }
        return null;
    }

    #endregion
}
