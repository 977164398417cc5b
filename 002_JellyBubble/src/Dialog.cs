/*
 * A modal confirm dialog. Start wires the OK, close and optional cancel buttons, and SetStrings
 * fills the labels. Each exit method calls OnDisMiss, passing true only for OK, then destroys the
 * dialog's GameObject. Escape maps to cancel unless SetBackbuttonInvert has set the InvertBackBtn
 * flag, which makes it map to OK. Awake clears the flag set, so SetBackbuttonInvert only takes
 * effect when it is called after Awake has run.
 */
using UnityEngine;
using System;

public class Dialog : MonoBehaviour {
    public delegate void DialogDelegate(bool confirmed);
    public DialogDelegate OnDisMiss;
    
	enum DialogStat{
		None			= 0,
		InvertBackBtn	= 1 << 3,	// 0x8
	}
	
	
	DialogStat _status;
	
    void Awake()
    {
        ResetStat();
    }
    
	void Start () {
		
		this.SetBtnHandler("BtnOK","OnOk");
		this.SetBtnHandler("BtnClose","OnBtnClose");
		// The cancel button is optional in the prefab, so it is wired only when found and the same
		// script can serve OK-only dialogs.
		if(transform.Find("BtnCancel") != null)
		{
			this.SetBtnHandler("BtnCancel","OnCancel");
		}
		
		if(Application.systemLanguage != SystemLanguage.Korean &&
			Application.systemLanguage != SystemLanguage.ChineseSimplified)
		{
			JellyBubble.Util.ChangeFont ("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
		}
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(IsStatOn(DialogStat.InvertBackBtn)) {
				OnOk();
			}
			else {
				OnCancel();
			}
		}
	}
	
	void OnDestroy()
	{
		
	}
	
	#region Func
	public void SetBackbuttonInvert()
	{
		AddStat(DialogStat.InvertBackBtn);
	}
	
	public void SetStrings(string msg)
	{
		transform.Find("Txt").GetComponent<UILabel>().text = msg;
	}
	/// <summary>
	/// The cancel label is written only when BtnCancel/Txt exists, and it gets an empty title if
	/// none is passed.
	/// </summary>
	public void SetStrings (string msg, string okTitle, string cancelTitle="")
	{
		transform.Find("Txt").GetComponent<UILabel>().text = msg;
		transform.Find("BtnOK/Txt").GetComponent<UILabel>().text = okTitle;
		if (transform.Find("BtnCancel/Txt") != null) {
			transform.Find("BtnCancel/Txt").GetComponent<UILabel>().text = cancelTitle;
		}
	}
	
	public void OnCancel()
	{
        if (this.OnDisMiss != null) this.OnDisMiss(false);
		Destroy(gameObject);
	}
	
	public void OnOk()
	{
        if (this.OnDisMiss != null) this.OnDisMiss(true);
		Destroy(gameObject);
	}
	
	public void OnBtnClose()
	{
        if (this.OnDisMiss != null) this.OnDisMiss(false);
		Destroy(gameObject);
	}
	#endregion Func

	#region Stat
	bool IsStatOn(DialogStat checkStat) {
		// Matches only when every bit of checkStat is set, so checking None always returns true.
		return ((_status & checkStat) == checkStat)? true : false;
	}
	
	void AddStat(DialogStat add) {
		_status |= add;
	}
	
	void RemoveStat(DialogStat del) {
		_status = _status & ~del;
	}
	
	void ResetStat() {
		_status = DialogStat.None;
	}
	#endregion StatRegion
}
