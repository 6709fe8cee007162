/*
 * These tests set shared static game state directly, through PendokuGame.prefs,
 * GameplayScreen.sGrid and the score lists, then call the grid check, the Pentomino placement
 * methods or the HighScoreScreen constructor and read back errFlags, BoardX or the lists. Because
 * that state is static, the class sits in the "Game" collection, and tests that switch on
 * PuzzleMode, SymbolMode or DebugMode switch it back off.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Pendoku.Tests
{
    /// <summary>The Sudoku check, the pieces on the grid, and the high score lists.</summary>
    [Collection("Game")]
    public class RulesTests
    {
        /// <summary>
        /// Row r starts at 3r + r/3 + 1 (mod 9). Rows 0, 1 and 2 start at 1, 4 and 7, and row 3
        /// starts at (9 + 1) % 9 + 1 = 2.
        /// </summary>
        static int[,] Solved()
        {
            // Rows shifted by three within a band and by one between bands: a valid grid.
            int[,] g = new int[9, 9];
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 9; c++)
                    g[r, c] = (r * 3 + r / 3 + c) % 9 + 1;
            return g;
        }

        /// <summary>
        /// PuzzleMode is set before validateGrid runs, so the check sees the mode, and errFlags is
        /// left for the caller to inspect.
        /// </summary>
        static bool Check(int[,] grid, bool puzzleMode = false)
        {
            PendokuGame.prefs.PuzzleMode = puzzleMode;
            GameplayScreen.sGrid = grid;
            return GameplayScreen.validateGrid();
        }

        [Fact]
        public void ValidateGridAcceptsASolvedGridAndFlagsEachBrokenRule()
        {
            Assert.True(Check(Solved()));
            // errFlags is a 9×9 bool array; Cast flattens it so one assertion covers every cell.
            Assert.DoesNotContain(true, GameplayScreen.errFlags.Cast<bool>());

            // Two cells of row 0 swapped: both columns get a duplicate, the row and boxes stay whole.
            int[,] g = Solved();
            (g[0, 0], g[0, 4]) = (g[0, 4], g[0, 0]);
            // Before the swap g[0,0] is 1 and g[0,4] is 5, so each column now holds a digit it
            // already had lower down.
            Assert.False(Check(g));
            Assert.True(GameplayScreen.errFlags[0, 0] && GameplayScreen.errFlags[0, 4]);

            // Shifting every row by one keeps rows and columns whole but breaks the boxes.
            int[,] latin = new int[9, 9];
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 9; c++)
                    latin[r, c] = (r + c) % 9 + 1;
            Assert.False(Check(latin));
            // Cell [1,0] holds 2, which repeats at [0,1] inside the top-left box.
            Assert.True(GameplayScreen.errFlags[1, 0]);

            // Empty cells match each other: a piece's gaps always share a row.
            g = Solved();
            // Blanking two cells in the bottom row makes the grid fail in normal mode.
            g[8, 7] = g[8, 8] = 0;
            Assert.False(Check(g));
        }

        [Fact]
        public void PuzzleModeOnlyAsksForAFullGrid()
        {
            // An all-ones grid breaks every row, column and box rule, yet puzzle mode accepts it.
            int[,] full = new int[9, 9];
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 9; c++)
                    full[r, c] = 1;
            Assert.True(Check(full, true));
            // A single blank cell is enough for puzzle mode to fail.
            full[4, 3] = 0;
            Assert.False(Check(full, true));
            // PuzzleMode goes back off so later tests check the full rules.
            PendokuGame.prefs.PuzzleMode = false;
        }

        static Pentomino Cross()
        {
            GameplayScreen.whichPieceAmIHolding = -1;
            Pentomino p = new Pentomino('X', 0, null);
            // A 0 in contents marks no square. The cross's five digits sit on the centre and its
            // four arms, with 4 in the middle.
            p.contents = new int[,] { { 0, 5, 0 }, { 3, 4, 6 }, { 0, 2, 0 } };
            return p;
        }

        [Fact]
        public void PutAtKeepsPiecesOnTheBoardAndOffOtherPieces()
        {
            GameplayScreen.sGrid = new int[9, 9];
            Pentomino p = Cross();

            Assert.False(p.putAt(0, 4));   // its left arm would hang off column 0
            Assert.False(p.putAt(4, 8));   // its lower arm would hang off row 8
            Assert.True(p.putAt(1, 1));
            // BoardX keeps the accepted position; the failed tries above left no trace there.
            Assert.Equal(1, p.BoardX);

            p.fillIn();
            // The digits land on the four neighbours of (1,1) and on (1,1) itself.
            Assert.Equal(new[] { 5, 3, 4, 6, 2 },
                new[] { GameplayScreen.sGrid[0, 1], GameplayScreen.sGrid[1, 0], GameplayScreen.sGrid[1, 1],
                        GameplayScreen.sGrid[1, 2], GameplayScreen.sGrid[2, 1] });

            Pentomino other = Cross();
            Assert.False(other.putAt(2, 2));   // its top arm lands on the first piece
            // A rejected placement leaves BoardX at -2.
            Assert.Equal(-2, other.BoardX);

            p.clearOut();
            Assert.All(GameplayScreen.sGrid.Cast<int>(), v => Assert.Equal(0, v));
            // clearOut also sets BoardX back to -2, and the freed cells then accept the second
            // piece.
            Assert.Equal(-2, p.BoardX);
            Assert.True(other.putAt(2, 2));
        }

        [Fact]
        public void ClearOutLeavesTheCentreCellAndLockedPieces()
        {
            GameplayScreen.sGrid = new int[9, 9];
            Pentomino p = Cross();
            Assert.True(p.putAt(4, 4));
            p.fillIn();
            p.clearOut();
            // The arms are wiped, but the grid's centre cell keeps the piece's 4.
            Assert.Equal(4, GameplayScreen.sGrid[4, 4]);
            Assert.Equal(0, GameplayScreen.sGrid[3, 4]);

            Pentomino locked = Cross();
            locked.Locked = true;
            Assert.True(locked.putAt(1, 1));
            locked.fillIn();
            locked.clearOut();
            // This locked piece's centre at [1,1] keeps its digit after clearOut. The cross at
            // (4,4) from above does not overlap it.
            Assert.Equal(4, GameplayScreen.sGrid[1, 1]);
        }

        [Fact]
        public void RotationTurnsTheDigitsAQuarterEachWay()
        {
            Pentomino p = new Pentomino('X', 0, null);
            p.contents = new int[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } };

            p.rotateClockwise();
            // A clockwise turn makes the old top row the right column and the old left column,
            // read upward, the top row.
            Assert.Equal(new[,] { { 7, 4, 1 }, { 8, 5, 2 }, { 9, 6, 3 } }, p.contents);
            p.rotateCounter();
            // Two counter turns after one clockwise turn amount to one net counter turn from the
            // start.
            p.rotateCounter();
            Assert.Equal(new[,] { { 3, 6, 9 }, { 2, 5, 8 }, { 1, 4, 7 } }, p.contents);
        }

        static List<PendokuGame.HighScore> Times(params int[] ms)
        {
            return ms.Select(t => new PendokuGame.HighScore { Name = "p", TimeInMS = t }).ToList();
        }

        [Fact]
        public void AWinningTimeIsFiledInOrderAndTheListKeepsFifty()
        {
            PendokuGame.MakeScores();
            PendokuGame.prefs.DebugMode = false;
            PendokuGame.prefs.Difficulty = 1;
            // MedList holds 1000 to 50000 in steps of 1000.
            PendokuGame.scores.MedList = Times(Enumerable.Range(1, 50).Select(i => i * 1000).ToArray());
            PendokuGame.prefs.SymbolMode = true;

            // 2500 slots in after 1000 and 2000, at index 2. The list is cut back to fifty, so
            // 50000 drops and 49000 becomes the last entry.
            new HighScoreScreen(2500, false, OptionsMenuScreen.Difficulty.Medium);
            PendokuGame.prefs.SymbolMode = false;

            List<PendokuGame.HighScore> list = PendokuGame.scores.MedList;
            Assert.Equal(50, list.Count);
            Assert.Same(HighScoreScreen.MyHighScore, list[2]);
            Assert.Equal(49000, list[49].TimeInMS);
            Assert.Equal(list.Select(s => s.TimeInMS).OrderBy(t => t), list.Select(s => s.TimeInMS));
            // The new entry is named "Anonymous", not "p" like the seeded ones.
            Assert.Equal("Anonymous", list[2].Name);
            Assert.True(list[2].HighlightErrors);   // the badge: highlighting was not used
            // SymbolMode was on during construction, so the entry is marked Symboled.
            Assert.True(list[2].Symboled && !list[2].Frobnicated);
        }

        [Fact]
        public void SlowAndDebugRunsAreNotRecorded()
        {
            PendokuGame.MakeScores();
            PendokuGame.prefs.Difficulty = 0;
            PendokuGame.scores.EasList = Times(Enumerable.Range(1, 10).Select(i => i * 1000).ToArray());

            // All ten entries are faster than 20000, so this time is not added.
            new HighScoreScreen(20000, true, OptionsMenuScreen.Difficulty.Easy);
            Assert.Equal(10, PendokuGame.scores.EasList.Count);

            PendokuGame.prefs.DebugMode = true;
            // Debug mode blocks even 500, which would beat every entry.
            new HighScoreScreen(500, true, OptionsMenuScreen.Difficulty.Easy);
            PendokuGame.prefs.DebugMode = false;
            Assert.Equal(10, PendokuGame.scores.EasList.Count);

            // Fewer than ten entries: any time goes in.
            PendokuGame.scores.EasList = Times(1000);
            new HighScoreScreen(90000, true, OptionsMenuScreen.Difficulty.Easy);
            // 90000 is filed after 1000 and keeps the list in order.
            Assert.Equal(new[] { 1000, 90000 }, PendokuGame.scores.EasList.Select(s => s.TimeInMS));
        }
    }
}
