/*
 * Reads per-platform settings from a JSON text resource in Start: the leaderboard id, the share,
 * rate and more-games links, and the achievements map. It then activates the Play Games platform
 * and starts a sign-in whose result is ignored. The leaderboard and achievement methods check the
 * local user first; if no one is signed in, they authenticate and act in the callback. The last
 * score is read from PlayerPrefs under "LastScore" and is reported only when it is positive.
 */
using UnityEngine;
using System.Collections.Generic;

using GooglePlayGames;

public class SocialComponent : MonoBehaviour {

	public static string ShareLink = string.Empty;
	public static string RateLink = string.Empty;
	public static string MoreGamesLink = string.Empty;

	/// <summary>
	/// Set in Start, so Instance() returns null until this component's Start has run.
	/// </summary>
	private static SocialComponent _Instance;

	private string LeaderboardId = string.Empty;
	/// <summary>
	/// Filled from the platform section's "achievements" object in Start.
	/// </summary>
	private Dictionary<string, object> _AchievementsDictionary;

	public static SocialComponent Instance()
	{
		return _Instance;
	}

	public void ShowAchievements()
	{
		if(Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			// Shows the UI only when sign-in succeeds; a failed sign-in does nothing.
			Social.localUser.Authenticate((bool result) => {
				if(result)
				{
					Social.ShowAchievementsUI();
				}
			});
		}
	}

	public void ReportLastScore()
	{
		int Last = PlayerPrefs.GetInt("LastScore",0);
		if(Social.localUser.authenticated)
		{
			if(Last > 0)
			{
				Social.ReportScore(Last,LeaderboardId,null);
			}
		} else {
			// The flag is written in the callback whatever the result, so this prompt appears at
			// most once while the stored flag stays 1. For example, Last = 7 with the flag at 0
			// prompts, and Last = 6 never does.
			int isAskedForAuth = PlayerPrefs.GetInt("IsAskedForAuth",0);
			if(isAskedForAuth == 0 && Last > 6)
			{
				Social.localUser.Authenticate((bool result) => {
					PlayerPrefs.SetInt("IsAskedForAuth",1);
					PlayerPrefs.Save();
					if(result)
					{
						Social.ReportScore(Last,LeaderboardId,null);
					}
				});
			}
		}
	}

	public void ShowLeaderboard()
	{
		if(Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			Social.localUser.Authenticate((bool result) => {
				if(result)
				{
					// Reports the stored score first, then opens the board.
					int Last = PlayerPrefs.GetInt("LastScore",0);
					if(Last > 0)
					{
						Social.ReportScore(Last,LeaderboardId,null);
					}
					Social.ShowLeaderboardUI();
				}
			});
		}
	}


	// Use this for initialization
	void Start () {
		_Instance = this;
		Dictionary<string, object> data = MiniJSON.Json.Deserialize(Resources.Load<TextAsset>("Game-era.data").text) as Dictionary<string,object>;
		Dictionary<string,object> platform = null ;
		// If this key is missing, the links and leaderboard id stay empty strings and the
		// achievements map stays null.
		if(data.ContainsKey(AdManager.platformkey))
		{
			platform = data[AdManager.platformkey] as Dictionary<string,object>;
			if(platform.ContainsKey("leaderboardId"))
			{
				LeaderboardId = platform["leaderboardId"] as string;
			}
			if(platform.ContainsKey("shareLink"))
			{
				ShareLink = platform["shareLink"] as string;
			}
			if(platform.ContainsKey("rateLink"))
			{
				RateLink = platform["rateLink"] as string;
			}
			if(platform.ContainsKey("moreGamesLink"))
			{
				MoreGamesLink = platform["moreGamesLink"] as string;
			}
			if(platform.ContainsKey("achievements"))
			{
				_AchievementsDictionary = platform["achievements"] as Dictionary<string,object>;
			}
		}

		// Activate comes before Authenticate so that Social calls are routed to Play Games.
		PlayGamesPlatform.Activate();
		if(!Social.localUser.authenticated)
		{
			Social.localUser.Authenticate(null);
		}


	}

	public void OnRate()
	{
		// Opens RateLink as loaded in Start.
		Application.OpenURL(RateLink);
	}

	public void OnShare()
	{
		Debug.Log("Try to share");

		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Try new game");

		// The message ends with ShareLink, which is empty if the config had no "shareLink".
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Hey. I'm playing this small game and enjoy it.\nIt's called "+Application.productName+" and can be downloaded for free.\n"+ShareLink);
		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		// The intent is started from the Unity player's current activity through Android Java
		// interop.
		currentActivity.Call("startActivity", intentObject);
	}

	public void OnMoreApps()
	{
		Application.OpenURL(MoreGamesLink);
	}
}
