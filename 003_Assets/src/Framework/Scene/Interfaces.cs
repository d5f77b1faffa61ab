using UnityEngine;

#region Handlers

public interface IHandlerBase
{
    void DoDataExchange();
}

public interface IGameScene : IHandlerBase
{
    void OnEnterScene(object param);
    void OnLeaveScene();
}

public interface IPopupWnd : IHandlerBase
{
    void OnEnterPopup(object param);
    void OnLeavePopup();
}

public interface IUIOverlay : IHandlerBase
{
    void OnEnterUIOveray(object param);
    void OnLeaveUIOveray();
}

public interface IWidget : IHandlerBase
{
}

#endregion

#region tk2dUIScrollPage clients

public interface IScrollPage
{
    void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
    void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}

public interface IScrollLevel
{
    void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable);
}

#endregion

// Namespaces of the framework that `using` lines name (Director, UnLockReporter) and that hold nothing the game calls.
namespace PriveLio.Scene
{
}

namespace PriveLio.Overlay
{
}

namespace PriveLio.Extensions
{
}
