/*
 * Keeps four URL strings that Unity serializes from the inspector and exposes each through a
 * getter-only property, so other code can read them but has no setter to change them.
 */
using UnityEngine;

/// <summary>
/// アプリの設定データ
/// </summary>
[System.Serializable]
public class AppConfig
{
	[SerializeField]
	private string _VCheckURL_Android;
	public string VCheckURL_Android { get { return _VCheckURL_Android; } }
	
	[SerializeField]
	private string _VCheckURL_iOS;
	public string VCheckURL_iOS { get { return _VCheckURL_iOS; } }

	[SerializeField]
	private string _RankingURL;
	public string RankingURL { get { return _RankingURL; } }

	[SerializeField]
	private string _isMyRankURL;
	public string isMyRankURL { get { return _isMyRankURL; } }
}
