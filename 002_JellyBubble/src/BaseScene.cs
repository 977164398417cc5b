/*
 * Draws a full-screen black texture over the scene, fades it in or out, and switches scenes after
 * a fade-out. Awake registers this instance with SceneManager, loads the texture and starts a
 * fade-in from opaque; OnGUI then steps the alpha on each call while a fade runs.
 */
using System.Collections;
using UnityEngine;

public class BaseScene : MonoBehaviour
{
    public BaseScene()
    {
    }

    private const float FadeTime = 0.35f;
    private Texture2D fadeOutTexture;      // 페이드아웃 텍스쳐
    private bool mBlocked = false;
    /// <summary>
    /// A low GUI.depth draws the overlay in front of other OnGUI content.
    /// </summary>
    private int mDrawDepth = -100000;
    private float mAlpha = 1.0f;
    private int mFadeDir = -1;
    private bool mFadeStopped = true;

    private bool FadeStopped
    {
        get
        {
            return mFadeStopped;
        }
        set
        {
            mFadeStopped = value;
        }
    }





    protected virtual void Awake()
    {
        SceneManager.Scene = this;
        fadeOutTexture = Resources.Load("UI/black") as Texture2D;
        FadeStart();
    }

    protected virtual void Start()
    {

    }

    protected virtual void OnDestroy()
    {

    }

    protected virtual void OnGUI()
    {
        if (mBlocked)
        {
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1f);
            GUI.depth = mDrawDepth;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
        }
        else if (!FadeStopped)
        {

            // Each call moves alpha by direction × deltaTime / 0.35, so a full fade takes about
            // 0.35 s; deltaTime 0.035 changes it by 0.1.
            mAlpha = Mathf.Clamp01(mAlpha + mFadeDir * Time.deltaTime / FadeTime);

            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, mAlpha);
            GUI.depth = mDrawDepth;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);

            // Only a fade-in stops itself; a fade-out keeps drawing opaque black until the scene
            // changes.
            if ((mFadeDir < 0) && (mAlpha <= 0))
            {
                FadeStopped = true;
            }
        }
    }

    public IEnumerator CoFadeNextScene(string sceneName)
    {
        // The wait equals FadeTime, so the switch comes once the screen is black.
        float t = FadeOut();
        yield return new WaitForSeconds(t);
        SceneManager.ForceSwitchScene(sceneName);
    }

    public float BeginFade(int direction)
    {
        mBlocked = false;
        // A fade-out starts transparent and a fade-in starts opaque.
        mAlpha = direction == 1 ? 0 : 1;
        FadeStopped = false;
        mFadeDir = direction;
        return FadeTime;
    }

    public void FadeStart()
    {
        mBlocked = true;
        FadeStopped = true;
        FadeIn();
    }

    public float FadeIn()
    {
        return BeginFade(-1);
    }

    public float FadeOut()
    {
        return BeginFade(1);
    }
}
