using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public static class PhpPath
{
	private const string Root = "http://www.obtanix.example/apps/tagonline/";
	private const string Ext = ".php";

	/// <summary>
	/// Appends the extension to the root, e.g. "setscore" becomes Root + "setscore.php".
	/// </summary>
	private static string GetPath(string fileName)
	{
		return Root + fileName + Ext;
	}

	private static readonly string AndroidVersionCheck = GetPath("version_android");
	private static readonly string IOSVersionCheck = GetPath("version_ios");
	
	
	public static readonly string ShowRanking = GetPath("showranking");
	public static readonly string IsMyRank = GetPath("ismyrank2");
	public static readonly string SetScore = GetPath("setscore");
	public static readonly string GetScore = GetPath("getscore");
	/// <summary>
	/// Static initializers run in textual order, so AndroidVersionCheck must stay declared above
	/// this line or VersionCheck would read null.
	/// </summary>
	public static readonly string VersionCheck = AndroidVersionCheck;
}

public static class PhpFunctions
{
	public static IEnumerator wwwCheckVersion(IObserver<Version> observer)
	{
		Debug.Log("wwwCheckVersion");

		var url = PhpPath.VersionCheck; 
		WWW www = new WWW(url);
		yield return www;

		if (!string.IsNullOrEmpty (www.error)) {
			observer.OnError(new Exception(www.error));
			yield break;
		} 
		else 
		{
			Debug.Log("www.text=(" + www.text + ")");
			// The version is the second ':' field, e.g. "v:1.2.3" gives Version 1.2.3; a reply
			// with no ':' throws IndexOutOfRangeException inside the coroutine.
			string[] textArrayData = www.text.Split(':');
			observer.OnNext(new System.Version(textArrayData[1]));
			observer.OnCompleted();
		}
	}
	
	public static IEnumerator wwwGetScore(IObserver<Tuple<int,int>> observer)
	{
		Debug.Log("wwwGetScore");

		WWWForm wwwform = new WWWForm();
		wwwform.AddField("ID", SystemInfo.deviceUniqueIdentifier);
		
		WWW www = new WWW(PhpPath.GetScore, wwwform);
		yield return www;

		if(!string.IsNullOrEmpty(www.error)) {
			observer.OnError(new Exception(www.error));
			yield break;
		}
		else
		{
			Debug.Log("www.text=(" + www.text + ")");
			string[] textArrayData = www.text.Split(':');
			// Fields 1 and 2 become the tuple, e.g. "a:120:3" yields (120, 3); int.Parse throws on
			// non-numeric fields.
			observer.OnNext(new Tuple<int,int>(int.Parse(textArrayData[1]), int.Parse(textArrayData[2])));
			observer.OnCompleted();
		}
		
	}
	
	public static IEnumerator SetScoreRoutine(PlayerInfo playerInfo, bool isShooter)
	{
		Debug.Log("SetScoreRoutine");

		WWWForm wwwform = new WWWForm();
		
		wwwform.AddField("ID", SystemInfo.deviceUniqueIdentifier);
		wwwform.AddField("PName", playerInfo.PlayerName);
		wwwform.AddField("Score", playerInfo.Points);
		wwwform.AddField("CheckDigit", LegacyUtils.ScoreCheckDigit(playerInfo.Points));
		// Sent as 1 or 0 rather than as a bool string.
		wwwform.AddField("Shooter", isShooter ? 1 : 0);
		wwwform.AddField("Country", playerInfo.CountryName);
		
		WWW www = new WWW(PhpPath.SetScore, wwwform);
		yield return www;

		Debug.Log("setscore:" + www.text);
	}

	public static IEnumerator wwwGetRanking(IObserver<Dictionary<int, string[]>> observer)
	{
		Debug.Log("wwwShowRanking");

		WWWForm wwwform = new WWWForm();
		
		// Requests positions 0 through 49.
		wwwform.AddField("startNo", "0");
		wwwform.AddField("endNo", "49");
		
		WWW www = new WWW(PhpPath.ShowRanking, wwwform);
		
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			observer.OnError(new Exception(www.error));
			yield break;
		}
		Debug.Log("www.text=(" + www.text + ")");

		String[] textArrayData = www.text.Split('#');
		int numRanking = 0;
		
		Dictionary<int, String[]> records = new Dictionary<int, String[]>();

		foreach (var line in textArrayData)
		{
			Debug.Log("record=" + line);
			string[] innerArray = line.Split(':');
			
			// Keeps only records with exactly six fields, keyed 0, 1, 2 in arrival order; e.g.
			// "1:a:b:c:d:e#" yields one record, and the empty text after the final '#' is dropped.
			if (innerArray.GetUpperBound(0) == 5)
			{
				records.Add(numRanking, innerArray); // リストに追加する
				numRanking++;
			}
		}

		Debug.Log ("numRanking=" + numRanking);

		observer.OnNext (records);
		observer.OnCompleted ();
	}
	
	public static IEnumerator wwwMyRanking(string myID, IObserver<Dictionary<int, string[]>> observer)
	{
		Debug.Log("wwwMyRanking");

		WWWForm wwwform = new WWWForm();
		wwwform.AddField("myID", myID);

		Debug.Log("myID   " + myID);
		
		WWW www = new WWW(PhpPath.IsMyRank, wwwform);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			observer.OnError(new Exception(www.error));
			yield break;
		}
		Debug.Log("www.Mytext=(" + www.text + ")");
		
		String[] textArrayData = www.text.Split('#');

		Dictionary<int, String[]> records = new Dictionary<int, String[]>();

		foreach (var line in textArrayData)
		{
			Debug.Log("My record=" + line);
			string[] innerArray = line.Split(':');
			
			// Takes the first record with exactly three fields under key 0 and stops; if none
			// matches, the observer still gets an empty dictionary.
			if (innerArray.GetUpperBound(0) == 2) // 自分の順位
			{
				records.Add(0, innerArray); // リストに追加する
				break;
			}
		}

		observer.OnNext (records);
		observer.OnCompleted ();
	}
}
