/*
 * Bridges to a native Android plugin for login and link sharing. Awake registers this object's
 * name as the plugin's listener, Feed calls the plugin's static share method, and results come
 * back as strings to OnFBLogin and OnFBFeed.
 */
using UnityEngine;
using System;
using SSUnityGameLib;

public class NativeFacebookManager : SSUnitySingleton<NativeFacebookManager>
{
    public delegate void deleFBLogin(bool succ);
    public delegate void deleFBFeed(bool succ);

    public deleFBLogin SetOnFBLogin = null;
    public deleFBFeed SetOnFBFeed = null;

    void Awake()
    {
        SetUnityListener(gameObject);
    }

    private AndroidJavaObject getAndroidInstance()
    {
        // Each call creates and disposes a Java class handle and fetches the plugin's shared
        // instance.
        using (AndroidJavaClass jo = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.NativeFacebookManager"))
        {
            return jo.CallStatic<AndroidJavaObject>("sharedInstance");
        }
    }

    public void OnFBLogin(string succ)
    {
        Debug.Log("OnFBLogin");
        if (SetOnFBLogin == null)
            return;

        // Only the exact string "true" counts as success; any other value becomes false, and
        // nothing runs while the callback is unassigned.
        SetOnFBLogin(succ.Equals("true"));
    }

    public void OnFBFeed(string succ)
    {
        Debug.Log("OnFBFeed");
        if (SetOnFBFeed == null)
            return;

        SetOnFBFeed(succ.Equals("true"));
    }

    void SetUnityListener(GameObject go)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // The object's name, not a reference to it, is what the plugin receives as its
            // listener.
            var name = go.name;
            getAndroidInstance().Call("setUnityListener", name);
        }
    }

    public void Feed(string linkName, string linkDesc, string linkCaption, string link)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            getAndroidInstance().CallStatic("shareFeed", linkName, linkDesc, linkCaption, link);
        }
    }
}
