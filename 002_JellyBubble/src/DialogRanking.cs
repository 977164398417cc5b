/*
 * Shows the ranking popup. On Start it sets the title and notice texts, fills a recycling table
 * view with RankingManager's top ranks, and draws the player's own rank into the MyRank row. That
 * row uses the same DialogRankingItem component as the list cells. Escape or the close button
 * calls OnDismiss, if it is set, and destroys the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JellyBubble;

public class DialogRanking : MonoBehaviour {
	public DialogDelegate OnDismiss;
	public delegate void DialogDelegate();
	
	void Start () {
		this.SetBtnHandler("BtnClose","OnBtnClose");
		transform.Find("Title").GetComponent<UILabel>().text = StringTable.Get("str.ranking.dialog.title");
		if(Application.systemLanguage != SystemLanguage.Korean &&
			Application.systemLanguage != SystemLanguage.ChineseSimplified)
		{
			Util.ChangeFont ("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
		}
		RefreshNotice();
		RefreshList();
		RefreshMy();
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnBtnClose();
		}
	}
	
	public void OnBtnClose() {
		if(OnDismiss != null)
			OnDismiss();
		Destroy(gameObject);
	}
	
	void RefreshMy() {
		var itemScript = transform.Find("MyRank").GetComponent<DialogRankingItem>();
		if(itemScript != null) {
			itemScript.RefreshItem(MonoBehaviourSingleton<RankingManager>.Instance.MyRank);
		}
	}
	
	void RefreshNotice() {
		// Uses fixed English text when the string table has no entry for the key.
		string notice = StringTable.ExistString("str.msg.ranking.reset.notice")?StringTable.Get ("str.msg.ranking.reset.notice"):"Ranking will be reset at midnight every month";
		UILabel serverNotice = transform.Find ("notice").GetComponent<UILabel>();
		serverNotice.text = notice;
	}
	
	void RefreshList() {
		List<RankingManager.RankItem> rankItems = MonoBehaviourSingleton<RankingManager>.Instance.TopRanks;
		UIInfiniteTableView scrollView = transform.Find("List/ScrollView").GetComponent<UIInfiniteTableView>();
		// The table view requests cells by index, and the guard skips any index outside the list
		// captured here.
		scrollView.Init(rankItems.Count, delegate(UIInfiniteTableCellItem cellItem, int index) {
			GameObject item = cellItem.Target.gameObject;
			if(index >= rankItems.Count || index < 0) {
				return;
			}
			
			var itemScript = item.GetComponent<DialogRankingItem>();
			itemScript.RefreshItem(rankItems[index]);
		} , null);
		
		// Scrolls back to the start once the cells are set up.
		scrollView.ResetPosition();
	}
	
}
