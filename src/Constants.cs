/*
 * Holds app-wide settings, game-state flags, store links, ad unit IDs and saved-data key names as
 * static members, so every script reads and writes one shared copy without needing an instance of
 * this component. The mutable statics act as shared state between scenes and scripts, while the
 * const strings are fixed at compile time.
 */
using UnityEngine;

public class Constants : MonoBehaviour {
	public static bool isPlayAsWhite = true ;
	public static int deepForAI = 1 ;
	public static int timerPlayer = 20 ;
	public static string player1Name = "Player 1";
	public static string player2Name = "Player 2";
	public static string P1Scene = "_GameT1" ;
	public static string P2Scene = "_GameT1_2" ;
	public static int indexOfThemes = 1 ;
	/// <summary>
	/// Static flags like this keep their value across scene loads unless code resets them.
	/// </summary>
	public static bool isPreparingToMove = false ;
	public static Transform mPiece ;
	public static bool isPlayer1Castle = false ;
	public static bool isPlayer2Castle = false ;

	public static bool isPawnGetPromo = false ;

	public static bool isPause = false ;
	public static bool isQuit = false ;


	public static bool isTouchOnGame = false ;
	

	public const string URL_MORE_GAME_ANDROID = "market://search?q=pub:Example Studio";
	public const string URL_RATE_GAME_ANDROID = "market://details?id=com.example.chess3d" ;

	public const string URL_MORE_GAME_IOS = "https://itunes.apple.com/us/developer/example-studio/id0000000000" ;
	public const string URL_RATE_GAME_IOS = "https://itunes.apple.com/us/app/id0000000000" ;

	public const string AD_UNIT_ID_INTERSTITIAL_ANDROID = "ca-app-pub-0000000000000000/0000000000" ;
	public const string AD_UNIT_ID_BANNER_ANDROID = "ca-app-pub-0000000000000000/0000000000" ;
	
	public const string AD_UNIT_ID_INTERSTITIAL_IOS = "ca-app-pub-0000000000000000/0000000000" ;
	public const string AD_UNIT_ID_BANNER_IOS = "ca-app-pub-0000000000000000/0000000000" ;

	/// <summary>
	/// Renaming any key leaves values saved under the old name unread.
	/// </summary>
	public const string KEY_BANK = "PlayerBank";
    public const string KEY_WIN = "WinC";
    public const string KEY_LOSE = "LoseC";
    public const string KEY_DRAW = "DrawC";
    public const string KEY_USERNAME = "UserName";
}
