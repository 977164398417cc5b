/*
 * Static scene switching. SwitchScene forces a garbage collection, then lets the registered
 * BaseScene fade to the target scene. Without a registered scene it loads directly through
 * ForceSwitchScene.
 */
using UnityEngine;
using System;

// 씬을 전환하기 위한 
public class SceneManager {
    public const string SceneLogo	= "LogoScene";
	public const string SceneIntro 	= "IntroScene";
	public const string SceneLobby	= "LobbyScene";
    public const string SceneMain   = "MainScene";
    public static string PrevScene  = string.Empty;
    public static string CurrScene  = string.Empty;
	
	public static BaseScene Scene;
	
	public static void SwitchScene(string sceneName)
	{
		//	SubProc에서는 system allocated memory를 할당이 보장되지 않기 때문에 
		//	여기서 collect 수행
		GC.Collect();
		
		if (Scene != null)
		{
			Scene.StartCoroutine(Scene.CoFadeNextScene(sceneName));
		}
		else
		{
			ForceSwitchScene(sceneName);
		}
	}

	public static void ForceSwitchScene(string sceneName)
	{
       // PrevScene takes the name held before this load; it is empty on the first switch.
       PrevScene = CurrScene;
       CurrScene = sceneName;
       Application.LoadLevel(CurrScene);
    }
}
