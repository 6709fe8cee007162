using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Pendoku.Tests
{
    /// <summary>A board brought up from the menus, played through the pad as a player does.</summary>
    [Collection("Game")]
    public class PlayTests
    {
        readonly GameHarness game;

        public PlayTests(GameHarness game) { this.game = game; }

        internal static Pentomino[] Pieces
        {
            get { return (Pentomino[])typeof(GameplayScreen).GetField("mPents", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        /// <summary>New Game from the main menu, then Start on the popup.</summary>
        internal static GameplayScreen NewGame(GameHarness game, int difficulty, bool highlightErrors = true)
        {
            PendokuGame.prefs.Difficulty = difficulty;
            PendokuGame.prefs.HighlightErrors = highlightErrors;
            game.MainMenu();
            game.Press(Buttons.A);
            game.WaitFor<StartGameMenuScreen>();
            game.Press(Buttons.A);
            return game.WaitFor<GameplayScreen>();
        }

        /// <summary>A point over one of the piece's cells that no piece hit-tested before it covers.</summary>
        static Point? Grab(Pentomino p)
        {
            int index = Array.IndexOf(Pieces, p);
            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 3; i++)
                {
                    int x = p.ScreenX + 40 * i + 20, y = p.ScreenY + 40 * j + 20;
                    bool reachable = x >= 64 && x <= 1216 - 32 && y >= 36 && y <= 684 - 32;   // the hand stays in the safe area
                    if (reachable && p.contents[j, i] > 0 && !Pieces.Take(index).Any(q => q.isOver(x, y)))
                        return new Point(x, y);
                }
            return null;
        }

        /// <summary>Centre cells where these digits match the solution on empty cells.</summary>
        static List<Point> Spots(int[,] contents)
        {
            List<Point> spots = new List<Point>();
            for (int by = 0; by < 9; by++)
                for (int bx = 0; bx < 9; bx++)
                {
                    bool fits = true;
                    for (int j = 0; j < 3 && fits; j++)
                        for (int i = 0; i < 3 && fits; i++)
                        {
                            if (contents[j, i] == 0) continue;
                            int r = by - 1 + j, c = bx - 1 + i;
                            fits = r >= 0 && r < 9 && c >= 0 && c < 9 && GameplayScreen.sGrid[r, c] == 0 &&
                                   GameplayScreen.solution[r, c] == contents[j, i];
                        }
                    if (fits) spots.Add(new Point(bx, by));
                }
            return spots;
        }

        static Point? SolutionSpot(Pentomino p)
        {
            return Spots(p.contents).Cast<Point?>().FirstOrDefault();
        }

        /// <summary>Each (clockwise turns, centre cell) that puts the piece where the solution has its digits.</summary>
        static List<(int turns, Point spot)> Places(Pentomino p)
        {
            Pentomino probe = new Pentomino { contents = (int[,])p.contents.Clone() };
            List<(int, Point)> places = new List<(int, Point)>();
            for (int turns = 0; turns < 4; turns++, probe.rotateClockwise())
                places.AddRange(Spots(probe.contents).Select(spot => (turns, spot)));
            return places;
        }

        /// <summary>Places the piece: turned clear of the board if it must turn, then dragged in.</summary>
        static void Place(GameHarness game, GameplayScreen screen, Pentomino p, int turns, Point spot)
        {
            if (turns > 0)
                Clear(screen, p);
            for (int t = 0; t < turns; t++)
                Turn(game, screen, p, Buttons.RightShoulder);
            Drag(screen, p, spot.X, spot.Y);
        }

        /// <summary>Holds A over the piece, moves the hand so the piece sits at the cell, releases.</summary>
        internal static void Drag(GameplayScreen screen, Pentomino p, int boardX, int boardY)
        {
            Move(screen, p, GameplayScreen.GridLeft + 40 * (boardX - 1), GameplayScreen.GridTop + 40 * (boardY - 1));
        }

        /// <summary>
        /// Puts a piece in the open to the right of the board, where turning it about the hand
        /// cannot carry it over the grid (a piece that ends a turn over the grid drops in).
        /// </summary>
        static void Clear(GameplayScreen screen, Pentomino p)
        {
            Move(screen, p, 1040, 300);
        }

        static void Move(GameplayScreen screen, Pentomino p, int targetX, int targetY)
        {
            Point grab = Grab(p).Value;
            GameplayScreen.playerPosition = new Vector2(grab.X, grab.Y);
            screen.HandleInput(GameHarness.Pad(Buttons.A));
            Assert.Same(p, Pieces[GameplayScreen.whichPieceAmIHolding]);

            GameplayScreen.playerPosition += new Vector2(targetX - p.ScreenX, targetY - p.ScreenY);
            screen.HandleInput(GameHarness.Pad(Buttons.A));
            screen.HandleInput(GameHarness.Pad());
            Assert.Equal(-1, GameplayScreen.whichPieceAmIHolding);
        }

        /// <summary>Points the hand at a loose piece and taps a shoulder: the piece turns a quarter.</summary>
        static void Turn(GameHarness game, GameplayScreen screen, Pentomino p, Buttons shoulder)
        {
            Point at = Grab(p).Value;
            GameplayScreen.playerPosition = new Vector2(at.X, at.Y);
            screen.HandleInput(GameHarness.Pad(shoulder));
            game.Frames(8);
        }

        internal static void Solve(GameHarness game, GameplayScreen screen)
        {
            // A piece whose digits fit one place only goes first; a piece under others waits
            // until they have gone onto the board.
            Pentomino[] loose;
            while ((loose = Pieces.Where(x => !x.Locked && x.BoardX < 0).ToArray()).Length > 0)
            {
                var next = loose.Where(x => Grab(x) != null).Select(x => (piece: x, places: Places(x)))
                                .OrderBy(c => c.places.Count == 1 ? 0 : 1).First();
                Assert.NotEmpty(next.places);
                Place(game, screen, next.piece, next.places[0].turns, next.places[0].spot);
            }
        }

        [Fact]
        public void APieceDroppedOverTheBoardSnapsAndTurnsBothWays()
        {
            GameplayScreen screen = NewGame(game, 0);
            game.Frames(30);
            Assert.Contains(0, GameplayScreen.sGrid.Cast<int>());
            Pentomino p = Pieces.First(x => !x.Locked && Grab(x) != null);
            Clear(screen, p);
            int[,] before = (int[,])p.contents.Clone();

            Turn(game, screen, p, Buttons.RightShoulder);
            Assert.Equal(before[2, 0], p.contents[0, 0]);
            Turn(game, screen, p, Buttons.LeftShoulder);
            Assert.Equal(before, p.contents);

            var (turns, spot) = Places(p).First();
            Place(game, screen, p, turns, spot);

            Assert.Equal(spot, new Point(p.BoardX, p.BoardY));
            Assert.Equal(GameplayScreen.GridLeft + 40 * (spot.X - 1), p.ScreenX);
            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 3; i++)
                    if (p.contents[j, i] > 0)
                        Assert.Equal(p.contents[j, i], GameplayScreen.sGrid[spot.Y - 1 + j, spot.X - 1 + i]);
        }

        [Fact]
        public void AClashIsFlaggedAndThePieceStaysOffTheGrid()
        {
            GameplayScreen screen = NewGame(game, 0);
            game.Frames(30);

            // Drop each loose piece at the first empty place it fits, right or wrong, until the
            // rules break.
            foreach (Pentomino p in Pieces.Where(x => !x.Locked && Grab(x) != null).ToArray())
            {
                Point? any = null;
                for (int by = 0; by < 9 && any == null; by++)
                    for (int bx = 0; bx < 9 && any == null; bx++)
                        if (SolutionSpot(p) != new Point(bx, by) && new Pentomino { contents = p.contents }.putAt(bx, by))
                            any = new Point(bx, by);
                if (any == null) continue;
                Drag(screen, p, any.Value.X, any.Value.Y);
                if (GameplayScreen.errFlags.Cast<bool>().Any(f => f))
                    break;
            }
            Assert.Contains(true, GameplayScreen.errFlags.Cast<bool>());
            Assert.False(GameplayScreen.youWon);
        }

        [Fact]
        public void LockedPiecesFollowTheDifficulty()
        {
            PendokuGame.prefs.DeviousUnlocked = true;
            int[][] ranges = { new[] { 6, 9 }, new[] { 3, 6 }, new[] { 1, 2 }, new[] { 0, 0 } };
            for (int difficulty = 0; difficulty < 4; difficulty++)
            {
                NewGame(game, difficulty);
                int locked = Pieces.Count(p => p.Locked);
                Assert.InRange(locked, ranges[difficulty][0], ranges[difficulty][1]);
            }
            PendokuGame.prefs.DeviousUnlocked = false;
        }

        [Fact]
        public void TheShuffledGridIsAValidSolution()
        {
            NewGame(game, 0);
            GameplayScreen.sGrid = (int[,])GameplayScreen.solution.Clone();
            PendokuGame.prefs.PuzzleMode = false;
            Assert.True(GameplayScreen.validateGrid());
        }

        [Fact]
        public void ADifficultWinShowsTheTimeThenTheStarredScoreAndUnlocksDevious()
        {
            PendokuGame.prefs.DeviousUnlocked = false;
            PendokuGame.prefs.DebugMode = false;
            GameplayScreen screen = NewGame(game, 2);
            game.Frames(60);
            Assert.True(screen.timerMS > 500);

            Solve(game, screen);
            MessageBoxScreen box = game.WaitFor<MessageBoxScreen>();
            int time = screen.timerMS;
            game.Frames(30);
            Assert.Equal(time, screen.timerMS);   // the clock stops at the win

            game.Press(Buttons.A);
            game.WaitFor<MessageBoxScreen>();     // Devious unlocked
            Assert.True(PendokuGame.prefs.DeviousUnlocked);
            game.Press(Buttons.A);
            game.WaitFor<HighScoreScreen>();
            Assert.Contains(HighScoreScreen.MyHighScore, PendokuGame.scores.DifList);
            Assert.Equal(time, HighScoreScreen.MyHighScore.TimeInMS);
            game.MainMenu();
        }
    }
}
