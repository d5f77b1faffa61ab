/*
 * Holds a board sprite reference; its data exchange does nothing.
 */
using UnityEngine;

public class BoardWidgetHandler : MonoBehaviour, IWidget, IHandlerBase {
    public tk2dSprite sprite;

    #region IWidget Members

    public void DoDataExchange() {
    }

    #endregion
}
