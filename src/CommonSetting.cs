/*
 * Static accessors over PlayerPrefs for the player name, the selected character index, a
 * first-launch flag and an offline flag; booleans are stored as the ints 1 and 0.
 */
using UnityEngine;

public static class CommonSetting {
	//------------------------------------------------
	public static string PlayerName
	{
		get { 
			return PlayerPrefs.GetString("PlayerName", null); 
		}
		set {
			PlayerPrefs.SetString("PlayerName", value);
		}
	}

	public static int SelectedCharacterIndex
	{
		get {
			return PlayerPrefs.GetInt("CharIndex", 0);
		}
		set {
			PlayerPrefs.SetInt("CharIndex", value);
		}
	}



	//------------------------------------------------
	public static bool IsInitialLaunch
	{
		get { 
			return PlayerPrefs.GetInt("IsInitialLaunch", 1) == 1; 
		}
		set {
			PlayerPrefs.SetInt("IsInitialLaunch", value ? 1 : 0);
		}
	}

	//------------------------------------------------
	public static bool ShouldApplyLegacyControlType
	{
		get 
		{
			// True only when this is a first launch and a player name is already saved.
			if (!IsInitialLaunch)
				return false;

			return !string.IsNullOrEmpty(PlayerName);
		}
	}
	
	public static bool IsCurrentOfflineMode
	{
		get { return PlayerPrefs.GetInt("IsOffline", 0) == 1; }
		set{PlayerPrefs.SetInt("IsOffline", value ? 1 : 0);}
	}
}
