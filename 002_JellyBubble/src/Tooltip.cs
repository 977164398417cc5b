/// <summary>
/// Shows a text label that tracks a target on screen and pulses its alpha. Awake looks up the label
/// child and the main and UI cameras by name. Set points the tooltip at the target's posTooltip
/// child, shows the text and starts a 0.5 s fade from 1 to 0. Once a target is set, each Update
/// repositions the tooltip through JellyBubble.Util.GetAppropriatePosition. Each finished fade
/// starts the opposite one, so the text blinks until Reset hides the object and stops the tweens on
/// it.
/// </summary>
public class Tooltip : UnityEngine.MonoBehaviour
{
    private UILabel             _tooltipTxt;
    private UnityEngine.Transform _targetTransform;
    private UnityEngine.Camera    _mainCam;
    private UnityEngine.Camera _uiCam;
    private UnityEngine.GameObject _posTooltip;

    private void Awake()
    {
        _tooltipTxt = transform.Find("Txt").GetComponent<UILabel>();
        _mainCam = UnityEngine.GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>();
        _uiCam = UnityEngine.GameObject.Find("UI Root/Camera").GetComponent<UnityEngine.Camera>();
    }

    private void Start()
    {
        if (_tooltipTxt == null)
            throw new System.InvalidProgramException("Can't get primitive objects");
    }

    private void Update()
    {
        ShadowingJellyking();
    }

    public void Set(string strTooltip, UnityEngine.Transform transform)
    {
        // The parameter named transform hides the component's own transform here, so this stores
        // the target.
        _targetTransform = transform;
        // The target must have a child named posTooltip, because that child is what the tooltip
        // position is computed from.
        _posTooltip = _targetTransform.Find("posTooltip").gameObject;

        ShowTooltip(strTooltip);
        _tooltipTxt.alpha = 1f;

        iTween.ValueTo(gameObject,
            iTween.Hash("from", 1f,
                        "to", 0f,
                        "time", 0.5f,
                        "looptype", iTween.LoopType.none,
                        "easetype", iTween.EaseType.linear,
                        "onupdate", "OnUpdateText",
                        "onupdatetarget", gameObject,
                        "oncomplete", "OnCompleteTweenText",
                        "oncompletetarget", gameObject));
    }

    public void Reset()
    {
        DismissTooltip();
        iTween.Stop(gameObject);
    }

    private void ShowTooltip(string strTooltip)
    {
        if (gameObject.activeSelf == false)
            gameObject.SetActive(true);

        if (_tooltipTxt != null)
            _tooltipTxt.text = strTooltip;
    }

    private void DismissTooltip()
    {
        if (gameObject.activeSelf == true)
            gameObject.SetActive(false);
    }

    private void ShadowingJellyking()
    {
        // _mainCam는 죽어도 바뀌지 않으므로 NULL체크 안해도 되지만, 살려놓는다. 
        if (_mainCam != null && _uiCam != null && _targetTransform != null && _posTooltip != null)
        {
            transform.localPosition = JellyBubble.Util.GetAppropriatePosition(_mainCam, _uiCam, gameObject, _posTooltip, transform.parent.gameObject);
        }
    }

    private void OnUpdateText(float alpha)
    {
        if (_tooltipTxt != null)
        {
            _tooltipTxt.alpha = alpha;
        }
    }

    private void OnCompleteTweenText()
    {
        if (_tooltipTxt != null)
        {
            float fromAlpha = 0f;
            float toAlpha = 1f;

            // A finished fade leaves alpha at 1 or 0. Above 0.99 means the last fade ended at full
            // opacity, so the next one goes from 1 to 0; otherwise it goes from 0 to 1.
            if (_tooltipTxt.alpha > 0.99)
            {
                fromAlpha = 1f;
                toAlpha = 0f;
            }

            iTween.ValueTo(_tooltipTxt.gameObject,
                            iTween.Hash("from", fromAlpha,
                                        "to", toAlpha,
                                        "time", 0.5f,
                                        "looptype", iTween.LoopType.none,
                                        "easetype", iTween.EaseType.linear,
                                        "onupdate", "OnUpdateText",
                                        "onupdatetarget", gameObject,
                                        "oncomplete", "OnCompleteTweenText",
                                        "oncompletetarget", gameObject));
        }
    }
}
