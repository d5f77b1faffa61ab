/*
 * Registers each assigned theme object with the BMTheme singleton on Start and unregisters the
 * same objects in OnDestroy.
 */
using UnityEngine;

public class BGTheme : MonoBehaviour {

    public BMThemeBase[] themeObjects;

    void Start() {
        RegisterThemeObjects();
    }

    void OnDestroy() {
        UnregisterThemeObjects();
    }

    public void RegisterThemeObjects() {
        foreach(var themeObject in themeObjects) {
            BMTheme.Instance.Register(themeObject);
        }
    }

    public void UnregisterThemeObjects() {
        foreach(var themeObject in themeObjects) {
            BMTheme.Instance.Unregister(themeObject);
        }
    }
}
