/*
 * Renders one ranking row from a RankingManager.RankItem. RefreshItem stores the item and, when it
 * is not null, sets the rank mark, the avatar icon and the text line in that order. Rows with a
 * zero score show ? in place of the rank and the score.
 */
using UnityEngine;
using System;
using JellyBubble;

public class DialogRankingItem : MonoBehaviour {
	RankingManager.RankItem mRankItem;
	
	void Start () {
		
		if(Application.systemLanguage != SystemLanguage.Korean &&
			Application.systemLanguage != SystemLanguage.ChineseSimplified)
		{
			Util.ChangeFont ("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
		}
	}
	
	public void RefreshItem(RankingManager.RankItem rankItem)
	{
		mRankItem = rankItem;
		
		// A null item leaves the row showing whatever it showed before.
		if(mRankItem != null) {
			SetRankMark();
			SetAvatar();
			SetRank();
		}
	}
	
	void SetRankMark()
	{
		int rank = mRankItem.rank;
		uint score = mRankItem.score;
		
		Transform rankMark = transform.Find("Mark");
		Transform rankText = transform.Find("Rank");
		
		rankMark.gameObject.SetActive(false);
		rankText.gameObject.SetActive(false);
		
		// Ranks 1 to 3 with a positive score use a sprite named after the rank, e.g. rank 2 gives
		// ui_icon_2. Higher ranks show the number. A zero score or a rank below 1 shows ?.
		if (score>0 && (rank>=1 && rank<=3) ) {
			rankMark.gameObject.SetActive(true);
			rankMark.GetComponent<UISprite>().spriteName = string.Format("ui_icon_{0}", rank.ToString());
		} 
		else if (score>0 && (rank>=4) ) {
			rankText.gameObject.SetActive(true);
			rankText.GetComponent<UILabel>().text = rank.ToString();
		}
		else {
			rankText.gameObject.SetActive(true);
			rankText.GetComponent<UILabel>().text = "?";
		}
	}
	
	void SetAvatar()
	{
		// An unavailable item leaves the Avatar sprite unchanged.
		if ( !mRankItem.isAvailable() )
			return;
		
		Transform iconAvatar = transform.Find ("Avatar");
		if(iconAvatar != null)
		{
			UISprite sprite = iconAvatar.GetComponent<UISprite>();
			Protocol.MsgShopCostume avatar = mRankItem.avatar;
			bool bSuccess = false;
			if(avatar != null) {
				// Turns an image name such as hat.png into the sprite name hat_icon. A null avatar
				// or a name missing from the atlas falls back to avatar_0_icon.
				string cutName = avatar.imageName.Replace(".png", string.Empty);
				string avatarName = string.Format("{0}_icon", cutName);
				if(sprite.atlas.GetSprite(avatarName) != null) {
					sprite.spriteName = avatarName;
					bSuccess = true;
				}
			}
			
			if(!bSuccess) {
				sprite.spriteName = "avatar_0_icon";
			}
		}
	}
	
	void SetRank()
	{
		Transform rankText = transform.Find("Txt");
		if(rankText != null)
		{
			string rankStr = string.Empty;
			if ( mRankItem.isAvailable() )
			{
				if (mRankItem.score > 0)
				{
					rankStr = string.Format(StringTable.Get("str.ranking.item.txt"), mRankItem.nickName, mRankItem.score.ToString(), mRankItem.comment);
				}
				else
				{
					// The score slot gets a placeholder. If the format text puts an m right after
					// the score, the placeholder and that m collapse into a single ?. Otherwise
					// the placeholder stays.
					rankStr = string.Format(StringTable.Get("str.ranking.item.txt"), mRankItem.nickName, "[??]", mRankItem.comment);
					rankStr = rankStr.Replace("[??]m", "?");
				}
			}
			else
			{
				rankStr = "?";
			}
			rankText.GetComponent<UILabel>().text = rankStr;
		}
	}
}
