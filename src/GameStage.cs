/*
 * Holds static game settings shared across scenes: mode, stage, start position, bet and puzzle
 * move limit; ScrollItem sets StartingFen and maxMove before a puzzle.
 */
using GameLib.Interfaces;
using UnityEngine;

public class GameStage : MonoBehaviour {
	public enum GMode { SinglePlayer, TwoPlayer, Puzzle, Online};
	public enum GStage { GamePlay, GamePause, GamePromo, GameShop, GameWaitUser, GameOver, GameQuit };

	public static GMode gMode = GMode.SinglePlayer;
	public static GStage gStage = GStage.GamePlay;

	public static string StartingFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
	public static int whoTurn = 1;
	public static int bet = 200;
	public static int maxMove;
	public static bool masterRoom = false;
	public static bool isStarted = false;
}
