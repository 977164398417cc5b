/*
 * A nickname entry popup. Awake caches the lobby UI and the "InputName" field, and Start sets the
 * panel depth, wires the buttons and hooks OnChangeInput to the field's onChange. While the user
 * types, prohibited characters are removed, then the trimmed length is capped. OK or Return checks
 * the name. A default, too-short or slang name opens an alert, pushed on UserDataManager's dialog
 * stack and popped by its own OnDisMiss, and this popup stays open. A valid name is passed to
 * OnDisMiss and the popup is destroyed. Close or Escape pops and destroys it without calling back.
 */
using JellyBubble;

using UnityEngine;

using Random = UnityEngine.Random;

public class DialogPopupNick : MonoBehaviour
{
    /// <summary>
    /// This cap is applied only while typing, in OnChangeInput. OnBtnOk does not check it again.
    /// </summary>
    const int maxLetterLength = 10;

    public delegate void DialogDelegate(string userName);
    public DialogDelegate OnDisMiss;

    UIInput _inputName;
    GameObject _popupAlert;

    LobbySceneUI _parentUI = null;

    void Awake()
    {
        _parentUI = GameObject.Find("UI Root").GetComponent<LobbySceneUI>();
        // GameObject.Find searches the whole scene by name, so the first active object called
        // "InputName" is used.
        _inputName = GameObject.Find("InputName").GetComponent<UIInput>();
    }

    void Start()
    {
        if(_parentUI != null) {
            gameObject.GetComponent<UIPanel>().depth = _parentUI.GetDialogDepth(transform);
        }
        
        this.SetBtnHandler("BtnOK", "OnBtnOk");
        this.SetBtnHandler("BtnClose", "OnBtnClose");

        EventDelegate.Add(_inputName.onChange, new EventDelegate(this, "OnChangeInput"));

        if (Application.systemLanguage != SystemLanguage.Korean &&
            Application.systemLanguage != SystemLanguage.English) {
            Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnBtnClose();
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            OnBtnOk();
        }
    }

    public void OnBtnClose()
    {
        // The guard blocks closing while another dialog, such as the alert, sits above this one.
        if (!UserDataManager.instance.IsPeakDialog(gameObject))
            return;

        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button, true);
        }
        UserDataManager.instance.PopDialog();
        Destroy(gameObject);
    }

    public void OnBtnOk()
    {
        if (!UserDataManager.instance.IsPeakDialog(gameObject))
            return;

        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        _inputName.LoadValue();

        string trimedName = StringHelper.TrimString(_inputName.value);
        bool isClosePopup = true;
        // To pass, a name must differ from the placeholder and be at least 2 characters after
        // trimming; for example, "A" is rejected and "AB" goes on to the slang check.
        if (!trimedName.Equals(_inputName.defaultText) && trimedName.Length > 1) {
            // 욕설 체크
            if (MonoBehaviourSingleton<JJChatManager>.Instance.Slang != null && MonoBehaviourSingleton<JJChatManager>.Instance.Slang.FindSlang(trimedName)) {
                // Any earlier alert is destroyed first, so only one alert exists at a time.
                if (_popupAlert)
                    Destroy(_popupAlert);

                // If the string table has no entry, built-in English text is used.
                string errorMsg = StringTable.ExistString("str.chat.msg.user.name.error.slang") ? StringTable.Get("str.chat.msg.user.name.error.slang") : "There is an inappropriate\nword in nickname";

                _popupAlert = Util.ShowPopupAlert(errorMsg, null);
                UserDataManager.instance.PushDialog(_popupAlert);
                // The alert's dismissal pops the entry that PushDialog just added.
                _popupAlert.GetComponent<DialogPopupAlert>().OnDisMiss = () => {
                    UserDataManager.instance.PopDialog();
                };
                isClosePopup = false;
            }
        }
        else {
            // 너무 짧음
            if (_popupAlert)
                Destroy(_popupAlert);

            string errorMsg = StringTable.ExistString("str.chat.msg.user.name.error.tooshort") ? StringTable.Get("str.chat.msg.user.name.error.tooshort") : "Too short.\nMust enter more than alphabet";

            _popupAlert = Util.ShowPopupAlert(errorMsg, null);
            UserDataManager.instance.PushDialog(_popupAlert);
            _popupAlert.GetComponent<DialogPopupAlert>().OnDisMiss = () => {
                UserDataManager.instance.PopDialog();
            };
            isClosePopup = false;
        }

        if (isClosePopup) {
            // The callback gets the trimmed name, not the raw field value.
            OnDisMiss(trimedName);
            Destroy(gameObject);
        }
    }

    public void OnChangeInput()
    {
        if (_inputName != null) {
            _inputName.LoadValue();

            if (!string.IsNullOrEmpty(_inputName.value)) {
                string trimedName = StringHelper.TrimString(_inputName.value);

                string filteredName = "";
                MonoBehaviourSingleton<JJChatManager>.Instance.FilterProhibitChar(trimedName, out filteredName);
                // Any length difference, including one from TrimString shortening the text,
                // rewrites the field with the filtered name. Truncation is checked only when the
                // lengths match.
                if(filteredName.Length != _inputName.value.Length) {
                    _inputName.value = filteredName;
                    _inputName.SaveValue();
                }
                else {
                    // For example, a 12-character name is cut to 10 by TruncStringByLength and
                    // saved back to the field.
                    if (trimedName.Length > maxLetterLength) {
                        string truncName = StringHelper.TruncStringByLength(trimedName, maxLetterLength);
                        _inputName.value = truncName;
                        _inputName.SaveValue();
                    }
                }
            }
        }
    }
}
