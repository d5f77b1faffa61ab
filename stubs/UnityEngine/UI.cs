// Stand-in for Unity's UnityEngine.UI (Toggle, Text, Image, CanvasScaler), UnityEngine.EventSystems.EventSystem
// and Social with UnityEngine.SocialPlatforms: they hold the values set; Social's local user is Google Play
// Games' (the active platform on Android).
using UnityEngine.SocialPlatforms;

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        public bool isOn { get; set; }

        // A click (the Player's tap) flips the toggle, as Unity's Toggle does.
        void OnPointerClick()
        {
            isOn = !isOn;
        }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated => GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated;
        }

        public static ILocalUser localUser { get; } = new LocalUser();
    }
}
