/*
 * Calls into an Android Java cross-promotion object from Unity: Show lazily creates one shared
 * instance and has it display over the current activity, returning its string result, and
 * SetAllowAd forwards a flag to that instance.
 */
using UnityEngine;

public class TelbetorCrossSell
{
    private static AndroidJavaObject _crossSellObject;

    public TelbetorCrossSell()
    {
    }

    public static string Show()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        if (_crossSellObject == null)
            _crossSellObject = new AndroidJavaObject("com.telbetor.promotion.CrossSell");

        return _crossSellObject.Call<string>("ShowCrossSell", unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"), "http://crosssell.example/iphone/pushnotification/interstitiel_android.php?app=qubes");
    }

    public static void SetAllowAd(bool adAllowed)
    {
        // Before any Show call the flag is dropped.
        if (_crossSellObject != null)
        {
            _crossSellObject.Call("SetAllowAd", adAllowed);
        }
    }
}
