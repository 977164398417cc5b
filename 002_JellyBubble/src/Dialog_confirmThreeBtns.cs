/*
 * Presents a message with three buttons and reports which one was pressed by passing its name
 * ("BtnLeft", "BtnCenter" or "BtnRight") to OnDisMiss. After reporting, it destroys itself.
 */
using UnityEngine;
using JellyBubble;
using Protocol;

public class Dialog_confirmThreeBtns : MonoBehaviour
{
    public delegate void DialogDelegate(string btnName);
    public DialogDelegate OnDisMiss;

    void Start()
    {
        this.SetBtnHandler("BtnLeft", "OnBtnLeft");
        this.SetBtnHandler("BtnCenter", "OnBtnCenter");
        this.SetBtnHandler("BtnRight", "OnBtnRight");

        // Any language other than Korean or English switches the labels to the CJK font.
        if(Application.systemLanguage != SystemLanguage.Korean &&
           Application.systemLanguage != SystemLanguage.English)
        {
            Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
        }
    }

    /// <summary>
    /// Escape, the Android back key, reports "BtnRight" and closes, just as tapping the right
    /// button does.
    /// </summary>
    void Update()
    {
        // input: Android-back
        if (Input.GetKeyDown(KeyCode.Escape))
            OnBtnRight();
    }

    /// <summary>
    /// This sets only the message, and the button labels keep their current text.
    /// </summary>
    public void SetStrings(string msg)
    {
        transform.Find("Txt").GetComponent<UILabel>().text = msg;
        
    }
    public void SetStrings(string msg, string btnLeftTitle, string btnCenterTitle, string btnRightTitle)
    {
        transform.Find("Txt").GetComponent<UILabel>().text = msg;
        transform.Find("BtnLeft/Txt").GetComponent<UILabel>().text = btnLeftTitle;
        transform.Find("BtnCenter/Txt").GetComponent<UILabel>().text = btnCenterTitle;
        transform.Find("BtnRight/Txt").GetComponent<UILabel>().text = btnRightTitle;
    }

    public void OnBtnLeft()
    {
        if (OnDisMiss != null)
        {
            // The name reported is the same child name that Start wired to this handler.
            OnDisMiss("BtnLeft");
        }
        Destroy (this.gameObject);        
    }

    public void OnBtnCenter()
    {
        if (OnDisMiss != null)
        {
            OnDisMiss("BtnCenter");
        }
        Destroy (this.gameObject);
    }

    public void OnBtnRight()
    {
        if (OnDisMiss != null)
        {
            OnDisMiss("BtnRight");
        }
        Destroy (this.gameObject);
    }
}
