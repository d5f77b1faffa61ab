/*
 * Every frame, pulses the alpha of each box sprite under the sibling BoxRootWidgetHandler between
 * 0 and 0.5, repeating once per second.
 */
using System.Collections.Generic;
using UnityEngine;

public class HintAnimation : MonoBehaviour
{

    void Update()
    {
        float fAlpha = Mathf.Abs(Mathf.Sin(Time.time * Mathf.PI)) * 0.5f;

        List<BoxWidgetHandler> widgetLists = GetComponent<BoxRootWidgetHandler>().boxWidgets;

        foreach (var widget in widgetLists)
        {
            var color = widget.GetComponent<tk2dSprite>().color;
            color.a = fAlpha;
            widget.GetComponent<tk2dSprite>().color = color;
        }
    }
}
