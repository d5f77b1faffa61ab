// Stand-in for the Android side of the Evledex ad/pay SDK (its Java classes apart.culottes.Fatty for ads and
// apart.culottes.Embryo for pay), which Evledex4Unity reaches through AndroidJavaClass: nobody pays and no video
// is ever ready. A charge answers failure ("0") and a video no reward ("0"), each sent back as the SDK's
// UnityPlayer.UnitySendMessage does: handleResult on the object named by setHandleName, a frame later.
// Everything else (banners, full-screen ads, toasts) shows nothing.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

static class EvledexAndroid
{
    // Java class → the name of the object that gets its results.
    static readonly Dictionary<string, string> handles = new Dictionary<string, string>();

    internal static void CallStatic(string className, string methodName, object[] args)
    {
        string handle;
        if (methodName == "setHandleName")
        {
            handles[className] = (string)args[args.Length - 1];
        }
        else if ((methodName == "doCharge" || methodName == "showVideo") && handles.TryGetValue(className, out handle))
        {
            UnitySendMessage(handle, "handleResult", "0");
        }
    }

    static void UnitySendMessage(string name, string method, string message)
    {
        GameObject target = GameObject.Find(name);
        if (target != null)
        {
            target.GetComponent<MonoBehaviour>().StartCoroutine(Deliver(target, method, message));
        }
    }

    static IEnumerator Deliver(GameObject target, string method, string message)
    {
        yield return null;
        target.SendMessage(method, message);
    }
}
