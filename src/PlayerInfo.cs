/*
 * Value type holding a player's name, country and points; copies are independent, so a changed
 * copy must be assigned back, e.g. to GameManager.PlayerInformation, to take effect.
 */
using UnityEngine;

public struct PlayerInfo
{
	// == 変数 =================================
	private string playerName;
	private string countryName;		// 国名
	private int points;


	// == カプセル化 ============================
	public string PlayerName
	{
		get { return playerName; }
		set { playerName = value; }
	}
	
	public string CountryName
	{
		get { return countryName; }
		set { countryName = value; }
	}
	
	public int Points
	{
		get { return points; }
		set { points = value; }
	}
	
	// == ビルトイン ============================
	public PlayerInfo(string pname, string cname,int pts)
	{
		playerName = pname;
		countryName = cname;
		points = pts;
	}
}
