/*
 * Scales a text mesh by count divided by text length when the text is longer than count, otherwise
 * back to 1: 10 characters with count 8 gives 0.8.
 */
using UnityEngine;

public static class TextScaleExt 
{
    public static void SetTextScale(this tk2dTextMesh textMesh, int count)
    {
        if (textMesh.text.Length > count)
        {
            textMesh.transform.localScale = Vector3.one * ((float)count / textMesh.text.Length);
        }
        else
            textMesh.transform.localScale = Vector3.one;
    }
}
