/*
 * Looks up display strings by language: LanguageID 1 selects the Japanese tables and any other
 * value the English ones, with UI labels indexed by TextID and guidance lines by a plain int.
 */
using UnityEngine;
using UnityEngine.UI;


public static class CommonText
{
	/// <summary>
	/// Starts at 1, so Japanese text is returned until something assigns LanguageID.
	/// </summary>
	private static int _languageId = 1;

	public static int LanguageID
	{
		get
		{
			return _languageId;
		}
		set
		{
			_languageId = value;
		}
	}

	/// <summary>
	/// Indexed by the integer value of TextID, so this table and Text_Japanese must keep the same
	/// order; each holds 43 entries.
	/// </summary>
	private static string[] Text_English = new string[] 
	{
		"Online",
		"Offline",
		"X",
		"Config",
		"Show Ranking",
		"Edit Player name",
		"<",
		">",
		"Confirm",
		"Create a new room",
		"Join exist room",
		"Create your own Room",
		"Join the Room",
		"Enter Player name",
		"Enter Room name:",
		"Select character",
		"Field name: ",
		"Join",
		"Connecting to the server.....",
		"No rooom listed\nPlease wait for the new rooms will be up",
		"Select your Team",
		"Blue Team",
		"Red Team",
		"Next",
		"Stamina: ",
		"Recovery: ",
		"Speed: ",
		"Power: ",
		" You got ",
		" Points! ",
		" Seconds ",
		"RUSH!!",
		"Just a moment please...",
		"The Ranking",
		"Rank",
		"Player",
		"Score",
		"Goal",
		"Country",
		"This application version is old.",
		"Update",
		"Blue",
		"Red",
	};
	
	private static string[] Text_Japanese = new string[]
	{
		"オンライン",
		"オフライン",
		"X",
		"オプション",
		"ランキングを見る",
		"プレイヤー名を変更",
		"<",
		">",
		"決定",
		"ルームを作る",
		"ルームを選ぶ",
		"ルームの作成",
		"ルームに参加",
		"プレイヤー名入力",
		"ルーム名入力",
		"キャラクター選択",
		"フィールド名：",
		"参加",
		"サーバーに接続中．．．",
		"稼働中のルームはありません。\nルームがアップされるまで\nしばらくお待ちください。",
		"チーム選択",
		"青チーム",
		"赤チーム",
		"次へ",
		"スタミナ: ",
		"回復力: ",
		"スピード: ",
		"パワー: ",
		" ",
		" ポイントゲット! ",
		" 秒 ",
		"ダッシュ!",
		"しばらくお待ちください．．．",
		"ランキング",
		"順位",
		"プレイヤー名",
		"スコア",
		"ゴール",
		"国名",
		"アプリのバージョンが古いです",
		"アップデートする",
		"青色",
		"赤色",
	};
	/// <summary>
	/// Casts the id to its integer position, e.g. with LanguageID 0 an id whose value is 4 returns
	/// "Show Ranking"; a value outside 0 to 42 throws IndexOutOfRangeException.
	/// </summary>
	public static string GetText(TextID id)
	{
		string text;
		int index = (int)id;
		
		switch (_languageId)
		{
		case 1:
			text = Text_Japanese[index];
			break;
		default:
			text = Text_English[index];
			break;
		}
		return text;
	}
	/// <summary>
	/// Writes straight into the object's UI Text component, so the object must carry one or the
	/// call throws.
	/// </summary>
	public static void ShowMessage(GameObject textObject, TextID messageID)
	{
		textObject.GetComponent<Text>().text = CommonText.GetText(messageID);
	}

	/// <summary>
	/// Eight entries, index-matched with NaviText_Japanese; the [ally] and [enemy] tokens come back
	/// unchanged from GetNaviText.
	/// </summary>
	private static string[] NaviText_English = new string[]
	{
		"It is a goal to hurry [ally] base! Once you arrive!",
		"Hurry up to [ally] base.",
		"Defend the friend that has a jewel.",
		"Tacle the enemy with gem and steal it.",
		"Go to the [enemy] base, and steal the gem.",
		"Be careful with the enemies so that you won't be tackled by them.",
		"Be careful with the enemies so that the gem in the [ally] base won't be taken by them.",
		"Tacle the enemy with gem and steal it to defend his goal.",
	};

	private static string[] NaviText_Japanese = new string[]
	{
		"[ally]基地に急げ！着いたらゴールだ！",
		"[ally]基地に急げ",
		"宝石を持っている仲間を守るのだ",
		"宝石を持っている敵にタックルして宝石を奪い取るのだ",
		"[enemy]基地に行って宝石を奪うのだ",
		"敵にタックルされないように気を付けろ",
		"[ally]基地にある宝石が敵に奪われないように気を付けろ",
		"宝石を持っている敵にタックルして宝石を奪い取らないとゴールされてしまうぞ！",
	};
	/// <summary>
	/// Same language rule as GetText; Index must be 0 to 7.
	/// </summary>
	public static string GetNaviText(int Index)
	{
		string text;

		switch (_languageId)
		{
		case 1:
			text = NaviText_Japanese[Index];
			break;
		default:
			text = NaviText_English[Index];
			break;
		}
		return text;
	}

}
