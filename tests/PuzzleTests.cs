/*
 * Drives puzzle mode through menu commands and board taps. It checks three things: the list's star
 * ratings and solved mark, losing when the move allowance runs out without mate, and undo
 * restoring the board, the captured-piece tables and the move counter. Each test starts with
 * Game.Start and opens the puzzle list before picking a puzzle by number. The "wait" steps give
 * the computer's reply time to happen before the returned screen text is checked.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PuzzleTests
    {
        /// <summary>
        /// From the menu into the list, then puzzle 4: 7k/8/8/8/8/8/R7/1R4K1 w, mate in 2.
        /// </summary>
        static string PlayPuzzleFour()
        {
            Game.Start();
            Game.Run("GameController OnBtnPuzzlesPressed");
            // The 1.2 s wait lets the puzzle board load.
            return Game.Run("4 OnPlayPuzzlesMap", "wait 1.2");
        }

        [Fact]
        public void Solving_a_puzzle_marks_it_solved_in_the_list()
        {
            Game.Start();
            string list = Game.Run("GameController OnBtnPuzzlesPressed", "wait 0.3");
            // Each list line ends with a five-character rating, stars then dots.
            Assert.Contains("puzzle 1: mate in 1 *....\n", list);
            Assert.Contains("puzzle 6: mate in 3 ****.\n", list);
            // Checks the list has finished loading within the 0.3 s wait.
            Assert.DoesNotContain("LoadingPanel", list);
            string screen = Game.Run("4 OnPlayPuzzlesMap", "wait 1.2");
            Assert.Contains("LbPuzzlesStatus \"White to move, mate in 2 move\"", screen);
            // 1. Ra7, the computer answers, 2. Rb8#.
            Assert.Contains("mate in 1 move", Game.Run("tap 48", "tap 8", "wait 0.3"));
            // 57 to 1 is b1-b8, the mate.
            Assert.Contains("panels: WinPanel\n", Game.Run("tap 57", "tap 1", "wait 0.5"));
            // From the win panel, New Game returns to the list, where only puzzle 4 has gained
            // "solved".
            list = Game.Run("GameController OnBtnNewGamePressed", "wait 0.3");
            Assert.Contains("puzzle 4: mate in 2 **... solved\n", list);
            Assert.Contains("puzzle 5: mate in 2 ***..\n", list);
        }

        [Fact]
        public void Moves_used_up_without_mate_lose_the_puzzle()
        {
            PlayPuzzleFour();
            Assert.DoesNotContain("LosePanel", Game.Run("tap 48", "tap 40", "wait 0.3"));
            // The second move a3-a4 is not mate, so the allowance is used up.
            Assert.Contains("panels: LosePanel\n", Game.Run("tap 40", "tap 32", "wait 0.5"));
            Assert.Equal(0, PlayerPrefs.GetInt("7k/8/8/8/8/8/R7/1R4K1 w - - 0 1"));
        }

        [Fact]
        public void Undo_gives_back_both_moves_their_captures_and_the_count()
        {
            // Puzzle 1, mate in 1: the queen takes e5 and is taken back.
            Game.Start();
            Game.Run("GameController OnBtnPuzzlesPressed");
            string start = Game.Board(Game.Run("1 OnPlayPuzzlesMap", "wait 1.2"));
            Assert.Contains("table 1: p\ntable 2: Q\n", Game.Run("tap 31", "tap 28", "wait 0.5"));
            string screen = Game.Run("ChessMap3D Undo", "wait 0.5");
            Assert.Equal(start, Game.Board(screen));
            Assert.Contains("table 1: \ntable 2: \n", screen);
            Assert.Contains("mate in 1 move", screen);
            // Undoing both moves puts the counter back to zero.
            Assert.Equal(0, PuzzleManager.instance.moveCounter);
        }
    }
}
