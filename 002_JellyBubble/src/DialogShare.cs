/*
 * Displays a share-for-reward popup with a spinning shine behind the gold picture, and reports
 * whether the player chose Twitter or Facebook or just closed it. Awake caches the picture and the
 * shine, and Start wires the buttons and schedules an automatic close. Update spins the shine and
 * maps Escape to close. Every exit ends in OnClose, which notifies the listener and destroys the
 * dialog.
 */
using UnityEngine;

using JellyBubble;
using Protocol;
public class DialogShare : MonoBehaviour
{
    public enum SocialType
    {
        None,
        Twitter,
        Facebook,
    }

    public delegate void DialogDelegate(bool confirmed, SocialType type = SocialType.None);
    public DialogDelegate OnDisMiss;

    #region variables
    const float _rotationSpeed = 1.5f;

    private UISprite _goldsImg;
    private GameObject _shineBg;
    #endregion

    private Vector3f _tmpVec;
    #region Unity callbacks
    void Awake()
    {
        _tmpVec = new Vector3f();

        _goldsImg = GameObject.Find("RewardAmount/RewardPic/pic").GetComponent<UISprite>();
        _shineBg = GameObject.Find("RewardAmount/RewardPic/bg");
    }

    void Start()
    {
        this.SetBtnHandler("BottomButtons/BtnClose", "OnBtnClose");
        this.SetBtnHandler("BottomButtons/BtnShareTwitter", "OnBtnShareTwitter");
        this.SetBtnHandler("BottomButtons/BtnShareFacebook", "OnBtnShareFacebook");

        MsgSetting set = GameDataManager.GetSetting("share_dialog_display_duration");
        // A missing setting falls back to 15 seconds, and a zero or negative value turns off the
        // automatic close. CancelInvoke keeps only one pending close scheduled.
        float duration = set != null ? set.v_float : 15;
        if (duration > 0)
        {
            CancelInvoke("DepopDialog");
            Invoke("DepopDialog", duration);
        }

        if(Application.systemLanguage != SystemLanguage.Korean &&
           Application.systemLanguage != SystemLanguage.English)
        {
            Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
        }

    }

    void Update()
    {
        if (_shineBg != null)
        {
            _tmpVec.Set(_shineBg.transform.localRotation.eulerAngles);
            // This adds 1.5 degrees of z rotation each frame, so the spin speed follows the frame
            // rate, for example 90 degrees per second at 60 fps.
            _tmpVec.z += _rotationSpeed;
            _shineBg.transform.localRotation = Quaternion.Euler(_tmpVec.Vec);
        }

        // input: Android-back
        if (Input.GetKeyDown(KeyCode.Escape))
            OnBtnClose();
    }

    #endregion
    public void SetGoldImage(int idx)
    {
        if(_goldsImg != null)
        {
            // For example, idx 3 selects the sprite "gold_3".
            string spriteName = string.Format("gold_{0}", idx);
            _goldsImg.spriteName = spriteName;
        }
    }
        
    void DepopDialog()
    {
        // Going through OnBtnClose means the timed close also plays the button sound and reports a
        // plain close.
        OnBtnClose();
    }

    void OnClose(SocialType type = SocialType.None)
    {
        if (OnDisMiss != null)
        {
            // confirmed is true only when a network was chosen. For example, Facebook gives (true,
            // Facebook), and closing gives (false, None).
            OnDisMiss(type == SocialType.None ? false : true, type);
        }
        Destroy(this.gameObject);
    }

    void OnBtnClose()
    {
        if (SoundManager.instance != null)
            SoundManager.instance.PlayFx(FX.Button, true);
        
        OnClose();
    }

    void OnBtnShareTwitter()
    {
        if (SoundManager.instance != null)
            SoundManager.instance.PlayFx(FX.Button, true);

        OnClose(SocialType.Twitter);
    }

    void OnBtnShareFacebook()
    {
        if (SoundManager.instance != null)
            SoundManager.instance.PlayFx(FX.Button, true);
        
        OnClose(SocialType.Facebook);
    }
}
