/*
 * Shows a choice between keeping the cloud-saved progress and keeping the progress on this device,
 * and reports the outcome through OnDisMiss before destroying itself. The caller sets
 * CloudUserData and the strings, and Start wires the two buttons. Escape takes the same path as
 * the cancel button. Cancelling may first ask for confirmation in a second dialog, and then the
 * outcome reported is SelectDevice rather than Cancel.
 */
using UnityEngine;
using JellyBubble;
using Protocol;

public class DialogSelectData : MonoBehaviour
{
    public enum SelectType
    {
        Cancel,
        SelectCloud,
        SelectDevice
    }

    /// <summary>
    /// cloudData is filled only for SelectCloud, and the other outcomes leave it null.
    /// </summary>
    public delegate void DialogDelegate(SelectType selectType, MsgUser cloudData = null);
    public DialogDelegate OnDisMiss;

    private MsgUser _userCloud;

    public MsgUser CloudUserData{ set{ _userCloud = value;} get{return _userCloud;} }

    void Start()
    {
        this.SetBtnHandler("BtnCancel", "OnCancel");
        this.SetBtnHandler("BtnSelectCloud", "OnSelectCloud");
        
        // Any language other than Korean or English gets the CJK font swapped in for the labels
        // under this transform.
        if(Application.systemLanguage != SystemLanguage.Korean &&
           Application.systemLanguage != SystemLanguage.English)
        {
            Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
        }

    }

    void Update()
    {
        // input: Android-back
        if (Input.GetKeyDown(KeyCode.Escape))
            OnCancel();
    }

    void OnDestroy()
    { }

    public void SetStrings(string msg, string cancelTitle, string selCloud, string selDevice)
    {
        transform.Find("Txt").GetComponent<UILabel>().text = msg;
        transform.Find("BtnCancel/Txt").GetComponent<UILabel>().text = cancelTitle;
        transform.Find("BtnSelectCloud/Txt").GetComponent<UILabel>().text = selCloud;
    }

    public void OnCancel()
    {
        // When the reset warning exists, cancelling discards the cloud data, so the user must
        // confirm it first. Declining leaves this dialog open and reports nothing. With no
        // listener set, this branch does nothing at all.
        if(StringTable.ExistString("str.msg.reset.cloud.data"))
        {
            if (OnDisMiss != null)
            {
                string msg = StringTable.Get("str.msg.reset.cloud.data");	
                string ok = StringTable.ExistString("str.ok") ? StringTable.Get("str.ok") : "OK";
                string cancel = StringTable.ExistString("str.cancel") ? StringTable.Get("str.cancel") : "Cancel";        
        
                GameObject go = Util.ShowDialog("UI/Dialog_confirm", msg, ok, cancel);
                Dialog dialog = go.GetComponent<Dialog>();
                if(dialog != null)
                {
                    dialog.OnDisMiss = (bool confirmed) =>
                    {
                        if(confirmed)
                        {
                            OnDisMiss(SelectType.SelectDevice);
                            Destroy (this.gameObject);
                        }
                    };
                }
            }
        }
        else
        {
            if (OnDisMiss != null)
            {
                OnDisMiss(SelectType.Cancel);
            }
            Destroy (this.gameObject);
        }
    }

    public void OnSelectCloud()
    {
        if (OnDisMiss != null)
        {
            // CloudUserData is passed exactly as the caller set it, so it is null if it was never
            // assigned.
            OnDisMiss(SelectType.SelectCloud, CloudUserData);
        }
        Destroy (this.gameObject);
    }
}
