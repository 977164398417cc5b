// Stands in for the Google Play Games plugin (GooglePlayGames, .BasicApi, .BasicApi.SavedGame,
// .BasicApi.Multiplayer), with only what the game calls. Activate makes PlayGamesPlatform the
// engine's Social.Active, so Social.localUser is its local user. Nothing leaves the machine: the
// account of this device is one id kept in Runtime.DataPath/PlayGames/account (made at the first
// sign-in), sign-in succeeds with it, achievements and scores are recorded and printed, the
// achievement and leaderboard screens print and call back, and saved games are files under
// Runtime.DataPath/PlayGames/<id>/ that are read back; one never written opens with empty data.
// Answers come at once, within the call.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public string id { get; private set; }

		public bool authenticated { get; private set; }

		// The device's account: the id made at the first sign-in is kept for the next ones.
		public void Authenticate(Action<bool> callback)
		{
			string file = Path.Combine(PlayGamesPlatform.Folder, "account");
			if (File.Exists(file))
				id = File.ReadAllText(file).Trim();
			else
			{
				id = "g" + new System.Random().NextInt64(100000000000000000L, 1000000000000000000L);
				Directory.CreateDirectory(PlayGamesPlatform.Folder);
				File.WriteAllText(file, id);
			}
			authenticated = true;
			Console.Out.WriteLine("Google Play Games: signed in as " + id);
			if (callback != null)
				callback(true);
		}

		internal void SignOut()
		{
			authenticated = false;
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;

		readonly PlayGamesClientConfiguration config;
		readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
		readonly SavedGameClient savedGames;

		// What was reported, for a look from outside (a stand-in internal): achievement id ->
		// progress in percent, leaderboard id -> best score.
		public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		PlayGamesPlatform(PlayGamesClientConfiguration config)
		{
			this.config = config;
			savedGames = new SavedGameClient(user);
		}

		internal static string Folder
		{
			get { return Path.Combine(Runtime.DataPath, "PlayGames"); }
		}

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
				return instance;
			}
		}

		// A new start of the plugin: nobody is signed in yet.
		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		public ISavedGameClient SavedGame
		{
			get { return config.savedGames ? savedGames : null; }
		}

		public string GetUserId()
		{
			return user.authenticated ? user.id : "0";
		}

		// A token of this sign-in, for the account only; nothing here checks it.
		public string GetAccessToken()
		{
			return user.authenticated ? "local-token-" + user.id : null;
		}

		public void SignOut()
		{
			user.SignOut();
			Console.Out.WriteLine("Google Play Games: signed out");
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated)
			{
				double before;
				if (!Achievements.TryGetValue(achievementID, out before) || progress > before)
					Achievements[achievementID] = progress;
				Console.Out.WriteLine("Google Play Games: achievement " + achievementID + " at " + progress + "%");
			}
			if (callback != null)
				callback(user.authenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated)
			{
				long before;
				if (!Scores.TryGetValue(board, out before) || score > before)
					Scores[board] = score;
				Console.Out.WriteLine("Google Play Games: score " + score + " on " + board);
			}
			if (callback != null)
				callback(user.authenticated);
		}

		public void ShowAchievementsUI(Action<UIStatus> callback)
		{
			Console.Out.WriteLine("Google Play Games: achievements shown (" + Achievements.Count + " reported)");
			if (callback != null)
				callback(UIStatus.Valid);
		}

		public void ShowLeaderboardUI(string leaderboardId, Action<UIStatus> callback)
		{
			long best;
			Scores.TryGetValue(leaderboardId, out best);
			Console.Out.WriteLine("Google Play Games: leaderboard " + leaderboardId + " shown (best " + best + ")");
			if (callback != null)
				callback(UIStatus.Valid);
		}
	}

	// Saved games of the signed-in account, one file each (description, time played, data).
	class SavedGameClient : ISavedGameClient
	{
		class Snapshot
		{
			public string Description = string.Empty;
			public TimeSpan TotalTimePlayed;
			public byte[] Data = new byte[0];
		}

		readonly PlayGamesLocalUser user;

		public SavedGameClient(PlayGamesLocalUser user)
		{
			this.user = user;
		}

		string PathOf(string filename)
		{
			return Path.Combine(PlayGamesPlatform.Folder, user.id, filename);
		}

		Snapshot Load(string filename)
		{
			string file = PathOf(filename);
			return File.Exists(file) ? JsonConvert.DeserializeObject<Snapshot>(File.ReadAllText(file)) : new Snapshot();
		}

		SavedGameMetadata MetadataOf(string filename, bool open)
		{
			var snapshot = Load(filename);
			string file = PathOf(filename);
			return new SavedGameMetadata {
				Filename = filename,
				Description = snapshot.Description,
				TotalTimePlayed = snapshot.TotalTimePlayed,
				LastModifiedTimestamp = File.Exists(file) ? File.GetLastWriteTime(file) : default(DateTime),
				IsOpen = open,
			};
		}

		// There is one copy of each save here, so there is no conflict to resolve.
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (!user.authenticated)
				callback(SavedGameRequestStatus.AuthenticationError, null);
			else
				callback(SavedGameRequestStatus.Success, MetadataOf(filename, true));
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			if (!user.authenticated)
				completedCallback(SavedGameRequestStatus.AuthenticationError, null);
			else if (metadata == null || !metadata.IsOpen)
				completedCallback(SavedGameRequestStatus.BadInputError, null);
			else
				completedCallback(SavedGameRequestStatus.Success, Load(metadata.Filename).Data);
		}

		// Writes the save and closes the metadata it was given; the answer is the closed metadata
		// of what was written.
		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			var open = metadata as SavedGameMetadata;
			if (!user.authenticated)
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			if (open == null || !open.IsOpen)
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			var snapshot = new Snapshot {
				Description = updateForMetadata.description ?? open.Description,
				TotalTimePlayed = updateForMetadata.playedTime ?? open.TotalTimePlayed,
				Data = updatedBinaryData ?? new byte[0],
			};
			string file = PathOf(open.Filename);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonConvert.SerializeObject(snapshot));
			open.IsOpen = false;
			Console.Out.WriteLine("Google Play Games: saved game " + open.Filename + " written (" + snapshot.Data.Length + " bytes)");
			callback(SavedGameRequestStatus.Success, MetadataOf(open.Filename, false));
		}
	}

	class SavedGameMetadata : ISavedGameMetadata
	{
		public string Filename { get; set; }
		public string Description { get; set; }
		public TimeSpan TotalTimePlayed { get; set; }
		public DateTime LastModifiedTimestamp { get; set; }
		public bool IsOpen { get; set; }
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum UIStatus
	{
		Valid,
	}

	public enum DataSource
	{
		ReadCacheOrNetwork,
	}

	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

	public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);

	public struct PlayGamesClientConfiguration
	{
		internal bool savedGames;

		// Multiplayer is not played here: no invitation or match ever arrives for the delegates.
		public class Builder
		{
			bool savedGames;

			public Builder EnableSavedGames()
			{
				savedGames = true;
				return this;
			}

			public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
			{
				return this;
			}

			public Builder WithMatchDelegate(MatchDelegate matchDelegate)
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration { savedGames = savedGames };
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success,
		AuthenticationError,
		BadInputError,
	}

	public enum ConflictResolutionStrategy
	{
		UseLongestPlaytime,
	}

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
		TimeSpan TotalTimePlayed { get; }
		DateTime LastModifiedTimestamp { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		internal string description;
		internal TimeSpan? playedTime;

		public struct Builder
		{
			string description;
			TimeSpan? playedTime;

			public Builder WithUpdatedDescription(string description)
			{
				this.description = description;
				return this;
			}

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				playedTime = newPlayedTime;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate { description = description, playedTime = playedTime };
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}
}
