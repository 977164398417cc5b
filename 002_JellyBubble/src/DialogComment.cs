/*
 * Collects a one-line comment for a player's score entry. The caller passes the name and score
 * through Set, the player types into the InputText field, and OK reports name, score and the
 * trimmed text through OnDisMiss. OK and close act only while this dialog is on top of the
 * UserDataManager dialog stack, and both pop that stack before destroying the dialog. Text flagged
 * by the chat manager's slang filter opens an alert that is pushed onto the same stack, and this
 * dialog stays open.
 */
using UnityEngine;
using JellyBubble;

public class DialogComment : MonoBehaviour {
	public delegate void DialogDelegate(string name, uint score, string comment);
	public DialogDelegate OnDisMiss;

	string _userName;
	uint _gainScore;
	UIInput _inputText;
	LobbySceneUI _parentUI;
	GameObject _popupAlert;	
	const int maxLetterLength = 20;
	
	void Awake()
    {
    	// Both lookups search the whole scene by name, not only this dialog's children.
    	_parentUI = GameObject.Find("UI Root").GetComponent<LobbySceneUI>();
    	_inputText = GameObject.Find ("InputText").GetComponent<UIInput>();
    }
    
	// Use this for initialization
	void Start () {
		if (_parentUI != null) {
			this.GetComponent<UIPanel>().depth = _parentUI.GetDialogDepth (this.transform);
		}
		
		this.SetBtnHandler("BtnOK","OnBtnOk");
		this.SetBtnHandler("BtnClose","OnBtnClose");
		
		if(Application.systemLanguage != SystemLanguage.Korean &&
			Application.systemLanguage != SystemLanguage.ChineseSimplified)
		{
			Util.ChangeFont ("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
		}
	}
	
	void Update() {
		// Escape is tested first, so pressing both keys in the same frame closes without
		// submitting.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnBtnClose();
		}
		else if(Input.GetKeyDown(KeyCode.Return)) {
			OnBtnOk();
		}
	}

	public void Set(string userName, uint gainScore){
		_userName = userName;
		_gainScore = gainScore;
	}
	
	public void OnBtnClose() {
		// While another dialog, such as the slang alert, is above this one on the stack, the key
		// and button handlers do nothing.
		if (!UserDataManager.instance.IsPeakDialog(this.gameObject))
			return;
		
		if (SoundManager.instance != null)
			SoundManager.instance.PlayFx(FX.Button, true);
		
		UserDataManager.instance.PopDialog ();
		Destroy(this.gameObject);
	}
	
	public void OnBtnOk() {
		if (!UserDataManager.instance.IsPeakDialog(this.gameObject))
			return;
		
		if (SoundManager.instance != null)
			SoundManager.instance.PlayFx(FX.Button, true);
		
		_inputText.LoadValue();
		
		string comment = StringHelper.TrimNewlineOnString (_inputText.value);
		bool execute = true;
		if ( MonoBehaviourSingleton<JJChatManager>.Instance.Slang != null && MonoBehaviourSingleton<JJChatManager>.Instance.Slang.FindSlang(comment ) )
		{
			if ( _popupAlert )
				GameObject.Destroy(_popupAlert);

			// Falls back to fixed English text when the string table lacks the key.
			string commentSlang = StringTable.ExistString("str.msg.comment.slang")?StringTable.Get("str.msg.comment.slang"):"There is an inappropriate\nword in nickname";
			_popupAlert = Util.ShowPopupAlert(commentSlang, null);
			UserDataManager.instance.PushDialog(_popupAlert);
			// When the alert is dismissed it pops itself off the dialog stack, which lets this
			// dialog pass the top-of-stack check again.
			_popupAlert.GetComponent<DialogPopupAlert>().OnDisMiss = delegate() { 
				UserDataManager.instance.PopDialog (); 
			};
			
			execute = false;
		}
		
		if (execute)
		{
			// The callback runs before the pop and the destroy, so the caller still sees this
			// dialog on the stack.
			OnDisMiss (_userName, _gainScore,comment);
			UserDataManager.instance.PopDialog();
			Destroy(this.gameObject);
		}

	}
}
