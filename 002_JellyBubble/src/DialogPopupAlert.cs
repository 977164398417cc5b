/*
 * A single-button alert. Start sets its panel depth from LobbySceneUI, wires both buttons and
 * swaps the font for other languages. Escape, OK and Close all run OnBtnOk, which acts only while
 * this dialog is on top. It then calls OnDisMiss if one is set and destroys itself. Any
 * dialog-stack pop is left to the callback.
 */
using JellyBubble;

using UnityEngine;

public class DialogPopupAlert : MonoBehaviour
{
    public delegate void DialogDelegate();
    public DialogDelegate OnDisMiss;

    LobbySceneUI _parentUI = null;

    void Start()
    {
        _parentUI = GameObject.Find("UI Root").GetComponent<LobbySceneUI>();
        if (_parentUI != null) {
            gameObject.GetComponent<UIPanel>().depth = _parentUI.GetDialogDepth(transform);
        }
        
        this.SetBtnHandler("BtnOK", "OnBtnOk");
        this.SetBtnHandler("BtnClose", "OnClose");

        if (Application.systemLanguage != SystemLanguage.Korean &&
            Application.systemLanguage != SystemLanguage.English) {
            Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnBtnOk();
        }
    }

    public void OnBtnOk()
    {
        if (!UserDataManager.instance.IsPeakDialog(gameObject))
            return;

        if (OnDisMiss != null)
            OnDisMiss();

        Destroy(gameObject);
    }
    
    public void OnClose()
    {
        OnBtnOk();
    }
}
