using JellyBubble;
using Newtonsoft.Json.Linq;
using Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that keeps the monthly ranking as the ranking server answers it: the top list and the
/// player's own row. It sends the player's score with nickname, comment and avatar to the server.
/// The player is known by the user id given to RefreshAll.
/// </summary>
public class RankingManager : MonoBehaviourSingleton<RankingManager>
{
	/// <summary>
	/// One row of the ranking. A row the server does not hold has no nickname and shows "?".
	/// </summary>
	public class RankItem
	{
		public int rank = 0;
		public uint score = 0;
		public string nickName = string.Empty;
		public string comment = string.Empty;
		public MsgShopCostume avatar = null;

		public bool isAvailable()
		{
			return !string.IsNullOrEmpty(nickName);
		}
	}

	public delegate void deleRefresh(bool succ);

	// Ranking server address; the avatar is sent as the costume's string uid.
	private const string _rankServerUrl = "http://api.ranking.example/ranking/";
	// Rows asked for the top list.
	private const int _numTopRank = 100;

	private string _userId = string.Empty;

	public deleRefresh OnRefresh = null;
	public RankItem MyRank = new RankItem();
	public List<RankItem> TopRanks = new List<RankItem>();
	/// <summary>
	/// Set once the server has answered the player's own row.
	/// </summary>
	public bool IsEvaluatedMyRank = false;

	public bool IsSetUserId
	{
		get { return !string.IsNullOrEmpty(_userId); }
	}

	/// <summary>
	/// Asks the top list and the player's row. A null or empty id keeps the one given before.
	/// OnRefresh is called with the result.
	/// </summary>
	public void RefreshAll(string userId)
	{
		if (!string.IsNullOrEmpty(userId))
			_userId = userId;

		if (!IsSetUserId)
		{
			if (OnRefresh != null)
				OnRefresh(false);
			return;
		}

		var url = string.Format("{0}list?user_id={1}&count={2}", _rankServerUrl, Uri.EscapeDataString(_userId), _numTopRank);
		StartCoroutine(RequestRefresh(url));
	}

	/// <summary>
	/// Sends rankdata's name and score with the avatar and comment. The callback gets whether the
	/// server took it; it is false at once when no user id is set.
	/// </summary>
	public void SetMyScore(IRankData rankdata, string imageUrl, string comment, Action<bool, IRankData> callback)
	{
		if (!IsSetUserId)
		{
			if (callback != null)
				callback(false, rankdata);
			return;
		}

		var url = string.Format("{0}score?user_id={1}&nick={2}&score={3}&comment={4}&avatar={5}",
			_rankServerUrl,
			Uri.EscapeDataString(_userId),
			Uri.EscapeDataString(rankdata.userName ?? string.Empty),
			rankdata.gainScore,
			Uri.EscapeDataString(comment ?? string.Empty),
			Uri.EscapeDataString(imageUrl ?? string.Empty));

		StartCoroutine(Request(url, succ =>
		{
			if (callback != null)
				callback(succ, rankdata);
		}));
	}

	/// <summary>
	/// Sets the player's score on the server back to 0 for a new month. MyRank follows with the
	/// next refresh; bRefresh asks for it as soon as the server has answered.
	/// </summary>
	public void ResetMyScore(bool bRefresh)
	{
		if (!IsSetUserId)
			return;

		var url = string.Format("{0}reset?user_id={1}", _rankServerUrl, Uri.EscapeDataString(_userId));
		StartCoroutine(Request(url, succ =>
		{
			if (succ && bRefresh)
				RefreshAll(null);
		}));
	}

	/// <summary>
	/// The lowest score in the top list, or 0 while the list has room, so that any score gets in.
	/// </summary>
	public uint MinScoreOfTopRank()
	{
		if (TopRanks.Count < _numTopRank)
			return 0;

		return TopRanks[TopRanks.Count - 1].score;
	}

	/// <summary>
	/// Called before the lobby goes away so a late refresh does not reach its UI.
	/// </summary>
	public void DetachUIDelegate()
	{
		OnRefresh = null;
	}

	IEnumerator Request(string url, Action<bool> PostEvent)
	{
		var www = new WWW(url);
		yield return www;

		if (www.error != null)
			Debug.Log("[RankingManager] " + www.error);

		PostEvent(www.error == null);
	}

	IEnumerator RequestRefresh(string url)
	{
		var www = new WWW(url);
		bool succ = false;

		yield return www;
		if (www.error == null)
		{
			try
			{
				var jo = JObject.Parse(www.text);
				var topRanks = new List<RankItem>();
				foreach (var token in (JArray)jo["top"])
				{
					topRanks.Add(ToRankItem(token));
				}

				// No row of the player's own yet: an empty row, rank 0.
				var me = jo["me"];
				MyRank = (me != null && me.Type == JTokenType.Object) ? ToRankItem(me) : new RankItem();
				TopRanks = topRanks;
				IsEvaluatedMyRank = true;
				succ = true;
			}
			catch (Exception e)
			{
				Debug.Log("[RankingManager] " + e.Message);
			}
		}
		else
		{
			Debug.Log("[RankingManager] " + www.error);
		}

		if (OnRefresh != null)
			OnRefresh(succ);
	}

	RankItem ToRankItem(JToken token)
	{
		var item = new RankItem();
		item.rank = (int)token["rank"];
		item.score = (uint)token["score"];
		item.nickName = (string)token["nick"];
		item.comment = (string)token["comment"];
		item.avatar = GameDataManager.GetCostume((string)token["avatar"]);
		return item;
	}
}
