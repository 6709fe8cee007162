/*
 * Runs one round of the pentomino-Sudoku game: it builds a solved 9×9 grid, loads puzzle layouts
 * from an XML data file, and places 16 three-by-three pieces either on the board or scattered
 * around it. LoadContent sets the grid geometry first, then either restores a save through
 * LoadGame or builds a new game through generatePuzzle, BuildStdGrid and shufflePieces. Each
 * frame, HandleInput moves the cursor and picks up, carries, rotates and drops pieces, while
 * Update advances the timer and shows the win box once validateGrid has reported a correct grid.
 * Most state is static and shared with the Pentomino objects, especially sGrid, errFlags, the grid
 * edges and the held-piece index.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Pendoku
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        public static Random mRand = new Random();
        /// <summary>
        /// Set by every validateGrid call made after a pick-up, drop or load; Update clears it
        /// again in the same frame it is seen, so the win box opens only once.
        /// </summary>
        public static bool youWon = false;
        /// <summary>
        /// Top-left of the cursor in screen pixels, clamped to TitleSafe by HandleInput and used as
        /// the hit-test point for every piece.
        /// </summary>
        public static Vector2 playerPosition = new Vector2(100, 100);

        /// <summary>
        /// -1 means nothing is held, -2 means the player pressed on a locked piece, and any value
        /// of 0 or more is the mPents index of the carried piece.
        /// </summary>
        public static int whichPieceAmIHolding = -1;
        /// <summary>
        /// Offset from the piece's top-left to the cursor at pick-up time, so a carried piece keeps
        /// the point where it was grabbed under the cursor.
        /// </summary>
        public static int holdingX = 0, holdingY = 0;

        /// <summary>
        /// Array order matters: Draw paints from index 15 down to 0, so a lower index appears on
        /// top, and the hit tests scan upward from 0 to find the top piece first.
        /// </summary>
        private static Pentomino[] mPents = new Pentomino[16];

        private ContentManager content;
        private SpriteFont gameFont;

        private Rectangle TitleSafe;

        //This is the two dimensional array that holds the grid of squares

        public static System.Random rng = new System.Random(); //for random numbers
        /// <summary>
        /// A solved grid built by Initialize; each row is the row above shifted so that rows,
        /// columns and boxes all hold the digits 1 to 9 once.
        /// </summary>
        public static int[,] canon = new int[9, 9];
        /// <summary>
        /// Indexed [row, column]. generatePuzzle shuffles it and the validators compare its cells,
        /// where 0 is an empty cell.
        /// </summary>
        public static int[,] sGrid = new int[9, 9];
        /// <summary>
        /// Copy of sGrid taken right after shuffling; only the debug overlay in Draw reads it.
        /// </summary>
        public static int[,] solution = new int[9, 9];
        /// <summary>
        /// One flag per cell, set by checkRow, checkCol and checkBox on any cell that repeats a
        /// value, and drawn in red when HighlightErrors is on.
        /// </summary>
        public static bool[,] errFlags = new bool[9, 9];

        public string timeString = String.Empty;

        /// <summary>
        /// Set when the pause menu opens; while true, Update stops adding to the timer.
        /// </summary>
        public static bool isPaused = false;
        public static bool gameIsOver = false;

        /// <summary>
        /// Copy of the screen's TransitionAlpha, refreshed in Update and in the loading
        /// constructor.
        /// </summary>
        public static byte alpha;

        public enum tileColor
        {
            RED = 0,
            YELLOW = 1,
            PINK = 2,
            PURPLE = 3,
            GREY = 4,
            GREEN = 5,
            ORANGE = 6,
            BLUE = 7,
        };


        /// <summary>
        /// Puzzle layouts read by LoadContent; BuildStdGrid picks one at random for each new game.
        /// </summary>
        DataFile mDataFile;

        public static Texture2D Tiles, Digits, Border, Screws;

        /// <summary>
        /// Set by LoadGame so that finishing a restored game deletes its save file in
        /// ConfirmQuitMessageBoxAccepted.
        /// </summary>
        public bool deleteAfterWin = false;
        /// <summary>
        /// Sticky flag: Update ORs in the preference every frame, so turning error highlighting on
        /// for even one frame marks the score as assisted.
        /// </summary>
        public bool usedHighlight = PendokuGame.prefs.HighlightErrors;
        /// <summary>
        /// a really low score is a high score
        /// </summary>
        public int timerMS = 0;
        double timerFractionMS = 0; //the part of a millisecond that timerMS has yet to count
        public int timerS = 0; //declare timer variable
        public int timerM;
        public int timerH;
        public static int GridTop; // coordinates of the top left corner of the grid, measured
        public static int GridLeft; // from the top left corner of the screen in pixels
        public static int GridBottom;
        public static int GridRight;

        /// <summary>
        /// Latch that allows one quarter turn per shoulder or trigger press; HandleInput clears it
        /// only once both shoulders and both triggers are released.
        /// </summary>
        public bool isSpinning = false;
        /// <summary>
        /// Read by LoadContent to choose between restoring the save and building a fresh puzzle.
        /// </summary>
        public bool mustLoad = false;

        private Texture2D handCursor, handOpenCursor, handClosedCursor;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Cursor velocity in pixels per frame, carried between frames and damped in HandleInput to
        /// give the cursor some glide.
        /// </summary>
        Vector2 movement = Vector2.Zero;
        private System.Random random = new System.Random();

        /// <summary>
        /// This constructor does not call Initialize, so sGrid keeps whatever array it already
        /// references.
        /// </summary>
        public GameplayScreen()
        {
            gameIsOver = false;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        /// <summary>
        /// Applies one randomly chosen rearrangement to the grid in place: swap two digit values,
        /// swap two columns or two rows inside one band, or swap two whole column or row bands.
        /// Each of these keeps a valid Sudoku valid, so after any number of calls a solved grid is
        /// still solved.
        /// </summary>
        private void shuffleGrid(ref int[,] grid)
        {
            int c; //the choice of shuffle.
            // Next(0, 6) gives 0 to 5, and the last branch takes both 4 and 5, so row-band swaps
            // come up twice as often as each other choice.
            c = rng.Next(0, 6);//we are going to randomly choose one of these.
            if (c == 0)
            {    //swap two numbers
                int a, b;
                // Relabels two digits across the whole grid; for a = 3, b = 7 every 3 becomes 7
                // and every 7 becomes 3, and the else-if keeps a cell from being swapped twice.
                a = rng.Next(1, 10);
                b = rng.Next(1, 10);
                while (a == b)
                {
                    a = rng.Next(1, 10);
                    b = rng.Next(1, 10);
                }
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        if (grid[i, j] == a)
                        {
                            grid[i, j] = b;
                        }
                        else if (grid[i, j] == b)
                        {
                            grid[i, j] = a;
                        }

                    }
                }
            }
            if (c == 1)
            {
                int a, b, rr, cc, temp; //swap two columns (within a column block)
                // The two columns must stay inside one band to keep the boxes valid; for a = 2, b
                // = 0, cc = 2 the code swaps columns 6 and 8.
                a = rng.Next(0, 3);//pick a column block
                b = rng.Next(0, 3);//pick two columns within the column block:
                cc = rng.Next(0, 3);
                while (b == cc)
                {
                    b = rng.Next(0, 3);
                    cc = rng.Next(0, 3);
                }
                // Turns the in-band offsets into absolute column indices 0 to 8.
                b = 3 * a + b;
                cc = 3 * a + cc;
                for (rr = 0; rr < 9; rr++)
                {
                    temp = grid[rr, b];
                    grid[rr, b] = grid[rr, cc];
                    grid[rr, cc] = temp;
                }
            }
            if (c == 2)
            {
                //swap two rows (within a row block)
                int a, b, rr, cc, temp;
                a = rng.Next(0, 3);//pick a row block
                b = rng.Next(0, 3);//pick two rows within the row block:
                cc = rng.Next(0, 3);
                while (b == cc)
                {
                    b = rng.Next(0, 3);
                    cc = rng.Next(0, 3);
                }
                b = 3 * a + b;
                cc = 3 * a + cc;
                for (rr = 0; rr < 9; rr++)
                {
                    temp = grid[b, rr];
                    grid[b, rr] = grid[cc, rr];
                    grid[cc, rr] = temp;
                }
            }
            if (c == 3)
            {
                //swap two column blocks:
                int a, b, j, k, row, column, temp;
                // The loop redraws until the two bands differ, since swapping a band with itself
                // would change nothing.
                a = rng.Next(0, 3);
                b = rng.Next(0, 3);
                while (a == b)
                {
                    a = rng.Next(0, 3);
                    b = rng.Next(0, 3);
                }
                for (j = 0; j < 3; j++)
                {
                    for (k = 0; k < 9; k++)
                    {
                        // Despite their names, row and column hold column indices here; for a = 0,
                        // b = 2 the loop swaps columns 0↔6, 1↔7 and 2↔8 in every row.
                        row = a * 3 + j;
                        column = b * 3 + j;
                        temp = grid[k, row];
                        grid[k, row] = grid[k, column];
                        grid[k, column] = temp;
                    }
                }
            }
            // Same band swap as above, but across rows: row a*3+j trades places with row b*3+j in
            // every column.
            if (c >= 4)
            {
                //swap two row blocks
                int a, b, j, k, row, column, temp;
                a = rng.Next(0, 3);
                b = rng.Next(0, 3);
                while (a == b)
                {
                    a = rng.Next(0, 3);
                    b = rng.Next(0, 3);
                }
                for (j = 0; j < 3; j++)
                {
                    for (k = 0; k < 9; k++)
                    {
                        row = a * 3 + j;
                        column = b * 3 + j;
                        temp = grid[row, k];

                        grid[row, k] = grid[column, k];
                        grid[column, k] = temp;
                    }
                }
            }
        }   	// This method takes the grid[][] array and changes it by applying a (truly random)
        // symmetry to it.
        public GameplayScreen(bool Load)
        {
            // Sets up the canonical grid before LoadContent runs, and records whether LoadContent
            // should restore a save instead of building a new puzzle.
            gameIsOver = false;
            alpha = TransitionAlpha;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            Initialize();
            mustLoad = Load;
        }
        /// <summary>
        /// Builds a new game: it shuffles the solved grid between 0 and 99 times, keeps a copy as
        /// the solution, lays out the pieces, then scatters the ones that are not locked.
        /// </summary>
        private void generatePuzzle()
        {
            //generates a random number of symmetries:
            int shuffleTimes = rng.Next(100);
            //generates that many symmetries of the entire puzzle grid:
            for (int i = 0; i < shuffleTimes; i++)
            {
                shuffleGrid(ref sGrid);
            }
            // The clone is taken before any piece is placed, so solution holds the full shuffled
            // grid.
            solution = (int[,])sGrid.Clone();

            // Must run before the loop below, because BuildStdGrid replaces every element of
            // mPents with a new Pentomino.
            BuildStdGrid();
            //depersists the tray pieces and sets them to their "garbage" positions:
            for (int i = 0; i < 16; i++)
            {
                // Each piece is picked up before shufflePieces decides which pieces stay on the
                // board and which are scattered.
                mPents[i].pickUp();
            }
            shufflePieces();
        }
        void Initialize()
        {
            // Row r starts at 3·r mod 9 + 1 within a band, with a shift of 1 between bands, which
            // puts each digit once in every row, column and 3×3 box.
            canon = new int[,] { {1,2,3,4,5,6,7,8,9},
			                     {4,5,6,7,8,9,1,2,3},
			                     {7,8,9,1,2,3,4,5,6},
			                     {2,3,4,5,6,7,8,9,1},
			                     {5,6,7,8,9,1,2,3,4},
			                     {8,9,1,2,3,4,5,6,7},
			                     {3,4,5,6,7,8,9,1,2},
			                     {6,7,8,9,1,2,3,4,5},
			                     {9,1,2,3,4,5,6,7,8}};
            // sGrid now refers to the same array as canon, so shuffling sGrid also changes canon.
            sGrid = canon;
        }
        /// <summary>
        /// Picks one of five whole-layout changes with equal odds; these act on the pieces' board
        /// positions and contents, not on sGrid.
        /// </summary>
        void shufflePuzzle()
        {
            int c = rng.Next(1, 6);
            switch (c)
            {
                case 1:
                    //clockwise
                    rotatePuzzleCW();
                    break;
                case 2:
                    //counterclockwise
                    rotatePuzzleCCW();
                    break;
                case 3:
                    //horizontal flip:
                    flipHorz();
                    break;
                case 4:
                    //vertical flip:
                    flipVert();
                    break;
                case 5:
                    //swap individual pieces
                    swapPieces();
                    break;

            }
        }

        /// <summary>
        /// Mirrors every piece left to right: the centre column moves to 8 − x (2 becomes 6) and
        /// columns 0 and 2 of each 3×3 contents swap.
        /// </summary>
        void flipHorz()
        {
            for (int a = 0; a < 16; a++)
            {
                mPents[a].BoardX = 8 - mPents[a].BoardX;
                for (int i = 0; i < 3; i++)
                {
                    int temp = mPents[a].contents[i, 0];
                    mPents[a].contents[i, 0] = mPents[a].contents[i, 2];
                    mPents[a].contents[i, 2] = temp;
                }
            }
        }
        /// <summary>
        /// Mirrors every piece top to bottom: the centre row moves to 8 − y and rows 0 and 2 of
        /// each contents swap.
        /// </summary>
        void flipVert()
        {
            for (int a = 0; a < 16; a++)
            {
                mPents[a].BoardY = 8 - mPents[a].BoardY;
                for (int i = 0; i < 3; i++)
                {
                    int temp = mPents[a].contents[0, i];
                    mPents[a].contents[0, i] = mPents[a].contents[2, i];
                    mPents[a].contents[2, i] = temp;
                }
            }
        }
        /// <summary>
        /// Trades one of five fixed pairs of array slots, which changes draw order and which slots
        /// BuildStdGrid may lock, without moving any piece on the board.
        /// </summary>
        void swapPieces()
        {
            int c = rng.Next(1, 6);
            switch (c)
            {
                case 1:
                    Swap(1, 10);
                    break;
                case 2:
                    Swap(3, 11);
                    break;
                case 3:
                    Swap(4, 12);
                    break;
                case 4:
                    Swap(5, 13);
                    break;
                case 5:
                    Swap(6, 14);
                    break;
            }
        }

        /// <summary>
        /// The body runs three times; an odd number of exchanges leaves slots x and y traded.
        /// </summary>
        static void Swap(int x, int y)
        {
            Pentomino temp;
            for (int i = 0; i < 3; i++)
            {
                temp = mPents[y];
                mPents[y] = mPents[x];
                mPents[x] = temp;
            }
        }

        /// <summary>
        /// Maps each centre (x, y) to (y, 8 − x), so BoardX 1, BoardY 3 becomes BoardX 3, BoardY 7,
        /// and turns each piece's contents with rotateCounter to match.
        /// </summary>
        void rotatePuzzleCW()
        {
            for (int i = 0; i < 16; i++)
            {
                int temp = mPents[i].BoardX;
                mPents[i].BoardX = mPents[i].BoardY;
                mPents[i].BoardY = 8 - temp;
                mPents[i].rotateCounter();
            }
        }
        /// <summary>
        /// Inverse of the mapping above: (x, y) goes to (8 − y, x) and each piece is turned with
        /// rotateClockwise.
        /// </summary>
        void rotatePuzzleCCW()
        {
            for (int i = 0; i < 16; i++)
            {
                int temp = mPents[i].BoardY;
                mPents[i].BoardY = mPents[i].BoardX;
                mPents[i].BoardX = 8 - temp;
                mPents[i].rotateClockwise();
            }
        }
        /// <summary>
        /// Scatters every unlocked piece to a random spot in the title-safe area outside the grid,
        /// gives it a random turn and marks it as off the board; locked pieces instead get fillIn.
        /// The error flags are cleared at the end.
        /// </summary>
        public void shufflePieces()
        {
            //shuffles the pieces:
            // shuffles the pieces in the tray to positions that are not locked into place.
            int xposs, yposs, orn;
            for (int i = 0; i < 16; i++)
            {
                if (!mPents[i].Locked)
                {
                    mPents[i].clearOut();
                    // The upper bound keeps room for the piece's three blocks, so it never starts
                    // past the right or bottom edge of TitleSafe.
                    xposs = rng.Next(TitleSafe.Left, TitleSafe.Right - 3 * PendokuGame.BlockSize);
                    yposs = rng.Next(TitleSafe.Top, TitleSafe.Bottom - 3 * PendokuGame.BlockSize);
                    mPents[i].ScreenX = xposs;
                    mPents[i].ScreenY = yposs;
                    // Redraws while the top-left corner lies inside the grid enlarged by three
                    // blocks on every side, so a scattered piece cannot overlap the board.
                    while (mPents[i].ScreenX < GridRight + 3 * PendokuGame.BlockSize && mPents[i].ScreenY < GridBottom + 3 * PendokuGame.BlockSize &&
                      mPents[i].ScreenX > GridLeft - 3 * PendokuGame.BlockSize && mPents[i].ScreenY > GridTop - 3 * PendokuGame.BlockSize)
                    {
                        xposs = rng.Next(TitleSafe.Left, TitleSafe.Right - 3 * PendokuGame.BlockSize);
                        yposs = rng.Next(TitleSafe.Top, TitleSafe.Bottom - 3 * PendokuGame.BlockSize);
                        mPents[i].ScreenX = xposs;
                        mPents[i].ScreenY = yposs;
                    }
                    // Next(0, 3) gives 0, 1 or 2 clockwise quarter turns.
                    orn = rng.Next(0, 3);
                    for (int j = 0; j < orn; j++)
                    {
                        mPents[i].rotateClockwise();
                    }
                    // -2 marks a piece that is not on the board, the same value SetDownPiece uses.
                    mPents[i].BoardX = -2;
                    mPents[i].BoardY = -2;
                }
                else mPents[i].fillIn();
            }
            // The board was just changed, so any earlier error marks would be stale.
            clearFlags();
        }
        /// <summary>
        /// Reads puzzles.dat from the content root with XmlSerializer; if the file does not exist
        /// it returns a default DataFile whose puzzles list is left unset.
        /// </summary>
        public DataFile LoadPuzzleData(ContentManager content)
        {
            string filePath = Path.Combine(content.RootDirectory, "puzzles.dat");
            if (!File.Exists(filePath)) return new DataFile();
            FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read);
            XmlSerializer mSerializer = new XmlSerializer(typeof(DataFile));
            DataFile tempDataFile = (DataFile)mSerializer.Deserialize(XmlReader.Create(stream));
            stream.Close();
            return tempDataFile;
        }
        /// <summary>
        /// Picks one layout at random and copies it into the existing 16 pieces, setting each one's
        /// contents, centre cell, draw order and screen position.
        /// </summary>
        public PuzzleData PickPuzzleFromData(DataFile data)
        {
            int picked = rng.Next(0, data.puzzles.Count);
            for (int i = 0; i < 16; i++)
            {
                for (int row = 0; row < 3; row++)
                {
                    for (int column = 0; column < 3; column++)
                    {
                        // The piece list is flat, with nine values per piece in row-major order;
                        // for piece 2, row 1, column 0 the index is 0 + 3 + 18 = 21.
                        mPents[i].contents[row, column] = data.puzzles[picked].piece[column + 3 * row + 9 * i];
                    }
                }
                mPents[i].BoardX = data.puzzles[picked].boardX[i];
                mPents[i].BoardY = data.puzzles[picked].boardY[i];
                mPents[i].drawOrder = i;
                // The board position is the piece's centre cell, so the top-left corner lies one
                // block up and to the left; if BlockSize is 40, BoardX 4 gives ScreenX = GridLeft
                // + 120.
                mPents[i].ScreenX = PendokuGame.BlockSize * (mPents[i].BoardX - 1) + GridLeft;
                mPents[i].ScreenY = PendokuGame.BlockSize * (mPents[i].BoardY - 1) + GridTop;
            }
            return data.puzzles[picked];
        }
        /// <summary>
        /// Creates 16 new pieces with consecutive colours from a random start, loads a random
        /// layout, applies 1 to 99 whole-layout shuffles, then locks a number of pieces that
        /// depends on difficulty.
        /// </summary>
        private void BuildStdGrid()
        {
            int randomStart = random.Next(0, 16); //gets a random colour every puzzle
            for (int i = 0; i < 16; i++)
            {
                // Wraps the colour index, so with randomStart 5 piece 12 gets colour 1.
                int colorNumber = (randomStart + i) % 16;
                mPents[i] = new Pentomino('X', colorNumber, this);
            }
            // Uses mDataFile, so LoadContent must have loaded it before generatePuzzle runs.
            PickPuzzleFromData(mDataFile);

            // Whole-layout shuffles are applied after the layout is copied, so the locked set is
            // chosen from the final arrangement.
            int reps = rng.Next(1, 100);
            for (int i = 0; i < reps; i++)
            {
                shufflePuzzle();
            }

            for (int i = 0; i < 16; i++)
            {
                mPents[i].Locked = false;
            }
            int locks = 0; //number of locked pieces
            // Resulting lock counts: Easy 6 to 9, Normal 3 to 6, Hard 1 or 2, Insane 0.
            switch (PendokuGame.prefs.Difficulty)
            {
                case 0: //Easy
                    locks = 6;
                    locks += rng.Next(0, 4);
                    break;
                case 1: //Normal
                    locks = 3;
                    locks += rng.Next(0, 4);
                    break;
                case 2: //Hard
                    locks += rng.Next(1, 3);
                    break;
                case 3: // Insane
                    break;
            }
            bool[] lockedPieces = new bool[16];
            for (int i = 0; i < locks; i++)
            {
                // Next(1, 16) never picks slot 0, and lockedPieces prevents picking a slot twice;
                // with at most 9 locks among 15 slots the retry loop always ends.
                int lockedPiece = rng.Next(1, 16);
                while (lockedPieces[lockedPiece])
                {
                    lockedPiece = rng.Next(1, 16);
                }
                mPents[lockedPiece].Locked = true;
                lockedPieces[lockedPiece] = true;
            }
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created once, so a second call reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            // The puzzle data must be loaded before generatePuzzle, which reads it through
            // BuildStdGrid.
            mDataFile = LoadPuzzleData(content);
            if (PendokuGame.prefs.SymbolMode)
                Digits = content.Load<Texture2D>("digits_symbol");
            else
                Digits = content.Load<Texture2D>("digits");

            if (PendokuGame.prefs.HeatherMode) Tiles = content.Load<Texture2D>("tiles_heart");
            else if (PendokuGame.prefs.FuzzyMode) Tiles = content.Load<Texture2D>("tiles_fuzzy");
            else Tiles = content.Load<Texture2D>("tiles");
            
            Border = content.Load<Texture2D>("border_big");
            Screws = content.Load<Texture2D>("screws");
            gameFont = content.Load<SpriteFont>("MSpriteFont");
            handCursor = content.Load<Texture2D>("hand");
            handOpenCursor = content.Load<Texture2D>("handopen");
            handClosedCursor = content.Load<Texture2D>("handclosed");
            ScreenManager.Game.ResetElapsedTime();
            // The percentage argument is not used by GetTitleSafeArea, which always returns the
            // same rectangle.
            TitleSafe = GetTitleSafeArea(.15f);

            int boardWidth = TitleSafe.Right - TitleSafe.Left;
            int boardHeight = TitleSafe.Bottom - TitleSafe.Top;

            // Centres the grid in the title-safe area; if GridSize is 360, GridLeft = 576 − 180 +
            // 64 = 460 and GridTop = 324 − 180 + 36 = 180.
            GridLeft = (boardWidth / 2 - PendokuGame.GridSize / 2) + TitleSafe.Left;
            GridTop = (boardHeight / 2 - PendokuGame.GridSize / 2) + TitleSafe.Top;
            GridRight = GridLeft + PendokuGame.GridSize;
            GridBottom = GridTop + PendokuGame.GridSize;
            // Runs after the grid edges are set, because placing and scattering pieces both read
            // GridLeft, GridTop, GridRight and GridBottom.
            if (mustLoad) LoadGame();
            else generatePuzzle();

            // Shows each signed-in gamer's rich presence as the current difficulty; values outside
            // 0 to 3 leave it unchanged.
            foreach(SignedInGamer g in Gamer.SignedInGamers)
            {
                if (PendokuGame.prefs.Difficulty == 0) //easy
                    g.Presence.PresenceMode = GamerPresenceMode.DifficultyEasy;
                else if (PendokuGame.prefs.Difficulty == 1) //normal
                   g.Presence.PresenceMode  = GamerPresenceMode.DifficultyMedium;
                else if (PendokuGame.prefs.Difficulty == 2) //hard
                    g.Presence.PresenceMode  = GamerPresenceMode.DifficultyHard;
                else if (PendokuGame.prefs.Difficulty == 3) //Insane
                    g.Presence.PresenceMode = GamerPresenceMode.DifficultyExtreme;
            }
        }
        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null) throw new ArgumentNullException("input");
            // Pausing or unplugging the controller opens the pause menu and skips all movement and
            // piece handling for this frame.
            if (input.PauseGame || PendokuGame.ControllerUnplugged)
            {
                isPaused = true;
                ScreenManager.AddScreen(new PauseMenuScreen(this));
            }
            else
            {
                PlayerIndex player = PendokuGame.player;
                var gamepadState = input.CurrentGamePadStates[(int)player];
                Vector2 thumbstickDirection;
                var thumbsticks = gamepadState.ThumbSticks;
                thumbstickDirection = thumbsticks.Left;
                // Squaring the stick value while keeping its sign gives fine control near the
                // centre: a push of 0.5 adds 0.75 px, a full push adds 3 px.
                movement.X += 3 * (thumbstickDirection.X * Math.Abs(thumbstickDirection.X));
                // Stick Y is positive upward while screen Y grows downward, hence the minus.
                movement.Y -= 3 * (thumbstickDirection.Y * Math.Abs(thumbstickDirection.Y));
                // The right stick adds to the left one, so both sticks together move the cursor
                // faster, up to the cap below.
                thumbstickDirection = gamepadState.ThumbSticks.Right;
                if (thumbstickDirection != Vector2.Zero)
                {
                    movement.X += 3 * (thumbstickDirection.X * Math.Abs(thumbstickDirection.X));
                    movement.Y -= 3 * (thumbstickDirection.Y * Math.Abs(thumbstickDirection.Y));
                }

                // Up and down are exclusive through the else-if; each D-pad direction adds 5 px
                // per frame.
                if (gamepadState.DPad.Down == ButtonState.Pressed)
                    movement.Y += 5;
                else if (gamepadState.DPad.Up == ButtonState.Pressed)
                    movement.Y -= 5;

                if (gamepadState.DPad.Right == ButtonState.Pressed)
                    movement.X += 5;
                else if (gamepadState.DPad.Left == ButtonState.Pressed)
                    movement.X -= 5;

                // Caps speed at 8 px per frame while keeping the direction; a velocity of (6, 8),
                // length 10, becomes (4.8, 6.4).
                if (movement.Length() > 8)
                {
                    movement.Normalize();
                    movement *= 8;
                }
                // Movement is applied before clamping, so the cursor stops at the title-safe edge
                // instead of leaving the screen.
                playerPosition += movement;

                // The right and bottom clamps subtract the cursor image size so the whole hand
                // stays inside TitleSafe.
                if (playerPosition.X < TitleSafe.Left)
                    playerPosition.X = TitleSafe.Left;

                if (playerPosition.Y < TitleSafe.Top)
                    playerPosition.Y = TitleSafe.Top;

                if (playerPosition.X + handCursor.Width > TitleSafe.Right)
                    playerPosition.X = TitleSafe.Right - handCursor.Width;

                if (playerPosition.Y + handCursor.Height > TitleSafe.Bottom)
                    playerPosition.Y = TitleSafe.Bottom - handCursor.Height;

                // Keeps 70% of the velocity each frame, so the cursor drifts to a stop after the
                // stick is released.
                movement *= 0.7f;

                // Once the grid is solved, picking, dropping and rotating stop until Update opens
                // the win box.
                if (!youWon)
                {
                    // PickUpPiece runs every frame the button is held: the first frame grabs a
                    // piece and later frames move it with the cursor. Releasing both buttons while
                    // holding drops the piece.
                    if (gamepadState.Buttons.A == ButtonState.Pressed || gamepadState.Buttons.X == ButtonState.Pressed)
                        PickUpPiece(true);
                    else if (gamepadState.Buttons.A == ButtonState.Released && gamepadState.Buttons.X == ButtonState.Released &&
                        whichPieceAmIHolding != -1)
                        SetDownPiece(whichPieceAmIHolding, true);

                    // A shoulder press or a trigger pulled at least halfway asks for one clockwise
                    // turn.
                    if (gamepadState.Buttons.RightShoulder == ButtonState.Pressed || gamepadState.Triggers.Right >= 0.5f)
                    {
                        // Without this latch a held button would rotate the piece once per frame.
                        if (!isSpinning)
                        {
                            isSpinning = true;
                            if (whichPieceAmIHolding >= 0) { mPents[whichPieceAmIHolding].startCW(); PendokuGame.soundBank.PlayCue("rotate");}
                            else
                            {
                                for (int p = 0; p < 16; p++)
                                {
                                    if (mPents[p].isOver(playerPosition.X, playerPosition.Y) && !mPents[p].Locked)
                                    {
                                        mPents[p].startCW();
                                        PendokuGame.soundBank.PlayCue("rotate");
                                        // Setting p to 16 ends the loop, so only the topmost
                                        // unlocked piece under the cursor turns.
                                        p = 16;
                                    }
                                }
                            }
                        }
                    }
                    else if (gamepadState.Buttons.RightShoulder == ButtonState.Released && gamepadState.Buttons.LeftShoulder == ButtonState.Released && gamepadState.Triggers.Right <= 0.2f && gamepadState.Triggers.Left <= 0.2f)
                    {
                        // The latch resets only when both triggers are at 0.2 or below; the gap up
                        // to 0.5 keeps a trigger resting near the threshold from firing twice.
                        if (isSpinning) isSpinning = false;
                    }
                    // Same handling as above for counter-clockwise turns, sharing the same latch,
                    // so one press of either side gives one turn.
                    if (gamepadState.Buttons.LeftShoulder == ButtonState.Pressed || gamepadState.Triggers.Left >= 0.5f)
                    {
                        if (!isSpinning)
                        {
                            isSpinning = true;
                            if (whichPieceAmIHolding >= 0) { mPents[whichPieceAmIHolding].startCCW(); PendokuGame.soundBank.PlayCue("rotate"); }
                            else
                            {
                                for (int p = 0; p < 16; p++)
                                {
                                    if (mPents[p].isOver(playerPosition.X, playerPosition.Y) && !mPents[p].Locked)
                                    {
                                        mPents[p].startCCW();
                                        PendokuGame.soundBank.PlayCue("rotate");
                                        p = 16;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances the timer, refreshes the time text, updates all pieces, and turns a win found
        /// during input into the game-over state and the win box.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // OR-ing means the flag can only go from false to true during one game.
            usedHighlight |= PendokuGame.prefs.HighlightErrors;
            // The timer only advances while the game is neither paused nor finished. The win
            // screen sees the frozen time. A frame is not a whole number of milliseconds (about
            // 16.67), so the fraction is carried to the next frame rather than dropped.
            if (!isPaused && !gameIsOver)
            {
                timerFractionMS += gameTime.ElapsedGameTime.TotalMilliseconds;
                timerMS += (int)timerFractionMS;
                timerFractionMS -= (int)timerFractionMS;
            }

            // These run every frame even when paused, so the split fields always match timerMS;
            // MakeYouWonScreen reads them.
            timerS = timerMS / 1000; //convert milliseconds to seconds
            timerM = timerS / 60;
            timerH = timerM / 60;
            timerS %= 60;
            timerM %= 60;
            timeString = makeDisplayTime(timerMS);

            // Updated before base.Update, so Draw and the pieces see this frame's alpha.
            alpha = TransitionAlpha;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Each piece is updated every frame, including while paused.
            for (int i = 0; i < 16; i++)
            {
                mPents[i].Update();
            }

            // youWon is cleared here so the win box is made only once; gameIsOver then stops the
            // timer.
            if (youWon)
            {
                gameIsOver = true;
                youWon = false;
                MakeYouWonScreen();

            }
        }

        /// <summary>
        /// Creates the time string from milliseconds.
        /// </summary>
        /// <param name="ms">The ms.</param>
        /// <returns></returns>
        string makeDisplayTime(int ms)
        {
            // Splits milliseconds into hours, minutes and seconds; 3,725,000 ms gives 3725 s, 62
            // min and 1 h, then 5 s and 2 min after the remainders.
            int totalSec = ms / 1000;
            int totalMin = totalSec / 60;
            int totalHour = totalMin / 60;
            totalSec %= 60;
            totalMin %= 60;
            string displayTimer = "";

            // Hours appear only when nonzero, so 3,725,000 ms shows "01:02:05" but 59,999 ms shows
            // "00:59".
            if (totalHour > 0)
            {
                displayTimer += totalHour.ToString("00");
                displayTimer += ":";
            }

            displayTimer += totalMin.ToString("00");

            displayTimer += ":";

            displayTimer += totalSec.ToString("00");

            return displayTimer;
        }

        /// <summary>
        /// Sets the down piece. (Setting it on the grid)
        /// </summary>
        /// <param name="piece">The piece.</param>
        void SetDownPiece(int piece, bool Play)
        {
            // Puts down a piece. Handles things like what board position it is in and if the winner has won or not.
            if (piece == -2) whichPieceAmIHolding = -1;
            else if (piece >= 0)
            {
                // Dropping the -2 marker only resets the held index, with no sound and no
                // placement; a real piece is first marked off-board and placed only if its new
                // position allows it.
                if (Play) PendokuGame.soundBank.PlayCue("putdown");
                System.Console.WriteLine("Piece no: " + piece);
                System.Console.WriteLine(); 
                // Marking the piece off-board first means any failed placement below leaves it out
                // of the grid.
                mPents[piece].BoardX = -2; //off the board means not on the board.
                mPents[piece].BoardY = -2;
                //Check if the piece is in the grid area, If so snap to grid, else, It's a trash piece.
                if (mPents[piece].ScreenX > GridLeft - PendokuGame.BlockSize * 2 && mPents[piece].ScreenY > GridTop - PendokuGame.BlockSize * 2 && mPents[piece].ScreenX < GridRight + PendokuGame.BlockSize * 2 && mPents[piece].ScreenY < GridBottom + PendokuGame.BlockSize * 2)
                {
                    // Adds one and a half blocks to reach the middle of the piece's centre block,
                    // then divides to find the centre cell; if BlockSize is 40 and GridLeft 460,
                    // ScreenX 500 gives (560 − 460) / 40 = 2.
                    int boardX = mPents[piece].ScreenX + (int)(1.5 * PendokuGame.BlockSize);
                    int boardY = mPents[piece].ScreenY + (int)(1.5 * PendokuGame.BlockSize);
                    boardX = (boardX - GridLeft) / PendokuGame.BlockSize;
                    boardY = (boardY - GridTop) / PendokuGame.BlockSize;
                    // Integer division rounds toward zero, so small negatives already give 0;
                    // these clamps catch drops further left or above the grid.
                    if (boardX < 0) boardX = 0;
                    if (boardY < 0) boardY = 0;
                    // A centre past cell 8 is not placed and the piece stays marked off the board.
                    if (boardX <= 8 && boardY <= 8)
                    {
                        // Depending on the result of putAt, the piece gets fillIn, or the grid is
                        // checked for a win at once.
                        if (mPents[piece].putAt(boardX, boardY))
                        {
                            mPents[piece].fillIn();
                        }
                        else youWon = validateGrid();                        
                    }
                }
                else
                {
                    //it went off the screen somehow, wrap it back:
                    if (mPents[piece].ScreenX > TitleSafe.Right - 120) mPents[piece].ScreenX = TitleSafe.Right - 120;
                    // Drops outside the grid are pulled back so the piece's top-left stays between
                    // 0 and 120 px short of the title-safe right and bottom edges.
                    if (mPents[piece].ScreenY > TitleSafe.Bottom - 120) mPents[piece].ScreenY = TitleSafe.Bottom - 120;
                    if (mPents[piece].ScreenX < 0) mPents[piece].ScreenX = 0;
                    if (mPents[piece].ScreenY < 0) mPents[piece].ScreenY = 0;
                    mPents[piece].BoardX = -2;
                    mPents[piece].BoardY = -2;
                }
                // Guards against a call while nothing is held; clearing Trans and the index ends
                // the carry.
                if (whichPieceAmIHolding >= 0)
                {
                    mPents[whichPieceAmIHolding].Trans = false;
                    whichPieceAmIHolding = -1;
                }
            }
            // Runs on every call, including the -2 and -1 cases, so youWon always reflects the
            // grid after a drop.
            youWon = validateGrid();
        }
        /// <summary>
        /// Makes the win screen.
        /// </summary>
        public void MakeYouWonScreen()
        {
            // Uses the split timer fields, which Update stopped changing once gameIsOver was set.
            string message1 = "You Win!";
            string message2 = "Time ";
            if (timerH > 0)
            {
                message2 += timerH.ToString("00");
                message2 += ":";
            }
            message2 += timerM.ToString("00");
            message2 += ":";
            message2 += timerS.ToString("00");
            string message3 = "Press " + PendokuGame.AButton + " to continue";

            MessageBoxScreen confirmWinMessageBox = new MessageBoxScreen(message1, message2, message3);


            // Accept and cancel go to the same handler, so either button leaves the win box for
            // the high-score screen.
            confirmWinMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            confirmWinMessageBox.Cancelled += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmWinMessageBox);
        }

        /// <summary>
        /// Event handler for when the Quit Message Box is accepted.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Only a game restored by LoadGame has deleteAfterWin set, so a finished restored game
            // no longer has a save to resume.
            if (deleteAfterWin) MenuScreen.deleteSavedGameStatic();
            // Passes the raw timer and the sticky highlight flag to the score screen, where a
            // lower time is better.
            LoadingScreen.Load(ScreenManager, false, new HighScoreScreen(timerMS, usedHighlight, (OptionsMenuScreen.Difficulty)PendokuGame.prefs.Difficulty));
            // Resets the statics as well, since they carry over into the next GameplayScreen.
            youWon = false;
            gameIsOver = false;
        }

        /// <summary>
        /// Picks up a piece and sets it up for whatnot
        /// </summary>
        void PickUpPiece(bool Play)
        {
            // If they do not have a piece and wish to pick one up
            if (whichPieceAmIHolding <= -1) //he wants to pick a piece up
            {
                // Scans from index 0, the topmost drawn piece, so the top piece under the cursor
                // wins when pieces overlap.
                for (int i = 0; i < 16; i++)
                {
                    // The hit test is done by Pentomino.isOver on the cursor's top-left point.
                    if (mPents[i].isOver(playerPosition.X, playerPosition.Y))
                    {
                        // Can't move the piece if it is in that spot, they need to pick up the non-snapped trash piece
                        if (mPents[i].Locked)
                        {
                            // Holding -2 stops lower pieces from being grabbed while the button
                            // stays down; releasing the button resets it to -1 through
                            // SetDownPiece.
                            whichPieceAmIHolding = -2; // -2 is the value for a locked piece. 
                        }
                        else
                        {
                            //locate the first unlocked piece
                            int j = 0;
                            // Stops at or before index i, because piece i itself is unlocked.
                            while (mPents[j].Locked)
                                j++;

                            // Moving the grabbed piece into the lowest unlocked slot draws it
                            // above every other unlocked piece while it is carried.
                            Pentomino temp = mPents[j];
                            mPents[j] = mPents[i];
                            mPents[i] = temp;
                            mPents[j].clearOut();

                            whichPieceAmIHolding = j;
                            mPents[j].Trans = true;
                            // Offsets are taken after the swap, from the grabbed piece's own
                            // position.
                            holdingX = (int)playerPosition.X - mPents[j].ScreenX;
                            holdingY = (int)playerPosition.Y - mPents[j].ScreenY;
                            if (Play)
                                PendokuGame.soundBank.PlayCue("pickup");
                            // Lifting a piece can change the grid, so the win state is checked
                            // again.
                            youWon = validateGrid();
                            i = 16;
                        }
                    }

                }
            }
            else if (whichPieceAmIHolding >= 0) // We have a piece in our hands and we are moving it around the screen
            {
                // Later frames with the button held keep the piece under the same grip point.
                mPents[whichPieceAmIHolding].ScreenX = (int)playerPosition.X - holdingX;
                mPents[whichPieceAmIHolding].ScreenY = (int)playerPosition.Y - holdingY;
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draws the board, then the pieces, then the centre cell, debug and error overlays,
            // the cursor and finally the timer, all in one deferred batch.
            spriteBatch = ScreenManager.SpriteBatch;
            Color white = new Color(255, 255, 255, (int)TransitionAlpha);
           
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            white = drawGridBorder(white);

            bool hovered = false;
            // Only when nothing is held is the first unlocked piece under the cursor highlighted;
            // the flag is reset after each piece is drawn.
            if (whichPieceAmIHolding < 0)
            {
                for (int i = 0; i < 16; i++)
                {
                    if (!hovered && !mPents[i].Locked && mPents[i].isOver(playerPosition.X, playerPosition.Y))
                    {
                        mPents[i].Highlight = true;
                        hovered = true;
                    }
                }
            }
            // Reverse order puts index 0 on top, matching the hit-test order.
            for (int i = 15; i >= 0; i--)
            {
                if (i == whichPieceAmIHolding) mPents[i].Trans = true;
                mPents[i].Draw(spriteBatch);
                mPents[i].Highlight = false;
            }

            // The centre cell at grid position (4, 4) is drawn on top of the pieces: a fixed tile
            // in puzzle mode, otherwise the digit stored there.
            if (PendokuGame.prefs.PuzzleMode)
            {
                Rectangle srcRect = new Rectangle(40 * 1, 0, 40, 40);
                Rectangle destRect = new Rectangle(40 * 4 + GridLeft, 40 * 4 + GridTop, 40, 40);
                spriteBatch.Draw(Tiles, destRect, srcRect, white);
            }
            SpriteFont font = this.ScreenManager.Font;
            if (!PendokuGame.prefs.PuzzleMode)
            {
                // The digit strip holds 40-pixel frames starting at 1, so a value of 7 reads from
                // x = 240.
                Rectangle srcRect = new Rectangle(40 * (sGrid[4, 4] - 1), 0, 40, 40);
                Rectangle destRect = new Rectangle(40 * 4 + GridLeft, 40 * 4 + GridTop, 40, 40);
                spriteBatch.Draw(Digits, destRect, srcRect, white);
                
                // The first index of sGrid is the row, so sGrid[j, i] is drawn at column i, row j.
                if (PendokuGame.prefs.DebugMode)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 9; j++)
                        {
                            // A 0 cell comes out blue and any filled cell white, since the float
                            // colour channels treat 255 as full.
                            int shade = sGrid[j, i];
                            if (shade > 0) shade = 255;
                            spriteBatch.DrawString(font, sGrid[j, i].ToString(), new Vector2(i * 40
                                + GridLeft, j * 40 + GridTop), new Color((float)shade, (float)shade, 255, 255), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                        }
                    }
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 9; j++)
                        {
                            // Draws the solution at alpha 64 under the current digits so the two
                            // can be compared.
                            Rectangle sourceRect = new Rectangle(40 * (solution[j, i] - 1), 0, 40, 40);
                            Rectangle dstRect = new Rectangle(40 * i + GridLeft, 40 * j + GridTop, 40, 40);
                            spriteBatch.Draw(Digits, dstRect, sourceRect, new Color(255, 255, 255, 64), 0, new Vector2(0, 0), SpriteEffects.None, 0);
                        }
                    }
                }
                // If they wish to highlight errors, this will draw them on top of the grid
                if (PendokuGame.prefs.HighlightErrors)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 9; j++)
                        {

                            // Redraws each flagged cell's digit in semi-transparent firebrick over
                            // the grid.
                            if (errFlags[j, i])
                            {
                                Rectangle sourceRect = new Rectangle(40 * (sGrid[j, i] - 1), 0, 40, 40);
                                Rectangle dstRect = new Rectangle(40 * i + GridLeft, 40 * j + GridTop, 40, 40);
                                spriteBatch.Draw(Digits, dstRect, sourceRect, new Color(Color.Firebrick, 0.6f), 0, new Vector2(0, 0), SpriteEffects.None, 0);
                            }
                        }
                    }
                }
            }

            // Closed hand while carrying, open hand over a piece that can be grabbed, plain hand
            // otherwise.
            if (whichPieceAmIHolding >= 0)
                spriteBatch.Draw(handClosedCursor, playerPosition, new Rectangle(0, 0, handClosedCursor.Width, handClosedCursor.Height), Color.White, 0, Vector2.Zero, PendokuGame.Scale, SpriteEffects.None, 0);
            else if (hovered)
                spriteBatch.Draw(handOpenCursor, playerPosition, new Rectangle(0, 0, handOpenCursor.Width, handOpenCursor.Height), Color.White, 0, Vector2.Zero, PendokuGame.Scale, SpriteEffects.None, 0);
            else
                spriteBatch.Draw(handCursor, playerPosition, new Rectangle(0, 0, handCursor.Width, handCursor.Height), Color.White, 0, Vector2.Zero, PendokuGame.Scale, SpriteEffects.None, 0);
            // Half the text size is used as the origin, so the timer is centred on the
            // bottom-right corner of TitleSafe.
            Vector2 center = font.MeasureString(timeString) / 2;
            Vector2 timePosition = new Vector2(TitleSafe.Right - center.X, TitleSafe.Bottom - center.Y);
            Color WhiteAlpha = new Color(Color.White, TransitionAlpha);
            // A slightly smaller black copy under the white text gives a dark edge that keeps the
            // time readable over any background.
            spriteBatch.DrawString(font, timeString, timePosition, Color.Black, 0, center, .95f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, timeString, timePosition, WhiteAlpha, 0, center, 1, SpriteEffects.None, 0);

            spriteBatch.End();



            // Called after End, so whatever the base class draws is not part of this batch.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the border of the grid and the actual textured part.
        /// </summary>
        /// <param name="white">The white.</param>
        /// <returns></returns>
        Color drawGridBorder(Color white)
        {
            // Tiles nine 120-pixel border images in a 3×3 layout, 360 px square from GridLeft and
            // GridTop; the colour is returned unchanged.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Rectangle currentBorder = new Rectangle(120 * i + GridLeft, 120 * j + GridTop, 120, 120);
                    Rectangle srcRect = new Rectangle(0, 0, 120, 120);
                    spriteBatch.Draw(Border, currentBorder, srcRect, white);
                }
            }
            return white;
        }

        /// <summary>
        /// Puzzle-mode win test: true once no cell of sGrid is 0, with no check for repeated
        /// digits.
        /// </summary>
        public static bool ValidatePuzzle()
        {
            for (int r = 0; r < 9; r++)
            {
                for (int c = 0; c < 9; c++)
                {
                    if (sGrid[r, c] == 0) return false;
                }
            }
            return true;
        }
        // Validates the grid. This checks to see if the rules are being followed.
        // If the rules are being followed, it will return true. Otherwise it returns false
        // the only time in the game it should return true is if the computer is being cheated
        // or if the player has done it correctly.
        public static bool validateGrid()
        {
            // In puzzle mode the Sudoku rules are not checked and the error flags are left as they
            // are.
            if (PendokuGame.prefs.PuzzleMode) return ValidatePuzzle();
            bool gridOk = true;

            //this one clears the error flags.
            clearFlags();
            //check each row:
            for (int i = 0; i < 9; i++)
            {
                // &= runs every check instead of stopping at the first failure, so every repeated
                // cell gets flagged for the highlight overlay.
                gridOk &= checkRow(i);
            }

            //check each column:
            for (int i = 0; i < 9; i++)
            {
                gridOk &= checkCol(i);
            }

            //check each of the 9 boxes:
            for (int i = 0; i < 9; i++)
            {
                gridOk &= checkBox(i);

            }
            return gridOk;
        }

        static void clearFlags()
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    errFlags[i, j] = false;
                }
            }
        }
        /// <summary>
        /// Compares each pair of cells in column i, 36 pairs, and flags both cells of any pair with
        /// equal values. Empty cells hold 0 and compare like digits.
        /// </summary>
        static bool checkCol(int i)
        {
            //  checks the i-th column for duplicates
            bool colok = true;
            // The outer loop stops at 7 because the inner one always starts one cell further down.
            for (int ii = 0; ii < 8; ii++)
            {
                for (int j = ii + 1; j < 9; j++)
                {
                    if (sGrid[ii, i] == sGrid[j, i])
                    {
                        errFlags[ii, i] = true;
                        errFlags[j, i] = true;
                        colok = false;
                    }
                }
            }
            return colok;
        }
        /// <summary>
        /// Same pairwise check as checkCol, along row j.
        /// </summary>
        static bool checkRow(int j)
        {
            //checks the j-th row for duplicates
            bool rowok = true;
            for (int i = 0; i < 8; i++)
            {
                for (int ii = i + 1; ii < 9; ii++)
                {
                    if (sGrid[j, i] == sGrid[j, ii])
                    {
                        errFlags[j, i] = true;
                        errFlags[j, ii] = true;
                        rowok = false;
                    }
                }
            }
            return rowok;
        }
        /// <summary>
        /// Compares every ordered pair of distinct cells in one box, so each duplicate pair is
        /// found twice; setting a flag twice has no extra effect.
        /// </summary>
        static bool checkBox(int i)
        {
            //checks the i-th box for duplicates
            int startRow = (i % 3) * 3; //first row of the i-th box
            // Box i covers rows (i % 3)·3 and columns (i / 3)·3; for i = 5 that is rows 6 to 8 and
            // columns 3 to 5.
            int startColumn = (i / 3) * 3; //first column of the i-th box
            bool boxok = true;
            for (int rr = startRow; rr < startRow + 3; rr++)
            {
                for (int cc = startColumn; cc < startColumn + 3; cc++)
                {
                    for (int rr2 = startRow; rr2 < startRow + 3; rr2++)
                    {
                        for (int cc2 = startColumn; cc2 < startColumn + 3; cc2++)
                        {
                            // Skips comparing a cell with itself, which would always match.
                            if (rr != rr2 || cc != cc2)
                            {
                                if (sGrid[rr2, cc2] == sGrid[rr, cc])
                                {
                                    errFlags[rr2, cc2] = true;
                                    errFlags[rr, cc] = true;
                                    boxok = false;
                                }
                            }
                        }
                    }
                }
            }
            return boxok;
        }


        /// <summary>
        /// Loads the game.
        /// </summary>
        /// <returns>Success</returns>
        public bool LoadGame()
        {
            // Set before the save check, so even a failed load marks the game for deletion after a
            // win.
            deleteAfterWin = true;
            // Returns false without touching the board when no storage device is available or no
            // save exists.
            if (PendokuGame.canSave)
            {
                // Open a storage container..
                StorageContainer saveDevice = PendokuGame.StorageDevice.OpenContainer("Pendoku Savedata");
                // Get the path of the save game..
                string sPath = Path.Combine(saveDevice.Path, "pendoku.sav");

                // Check to see whether the save exists..
                if (!File.Exists(sPath))
                {
                    // If not we just return...
                    saveDevice.Dispose();
                    return false; //could not load game
                }
                // Open the file..
                FileStream saveFile = File.Open(sPath, FileMode.Open, FileAccess.Read);
                // Read the data from the file..
                XmlSerializer xmlSer = new XmlSerializer(typeof(SaveGameData));
                // The file is read with XmlSerializer, so its layout must match SaveGameData field
                // by field.
                SaveGameData saveData = (SaveGameData)xmlSer.Deserialize(XmlReader.Create(saveFile));
                // Close the file..
                saveFile.Close();

                // Dispose the container, to commit changes..
                saveDevice.Dispose();

                int randomStart = random.Next(0, 16);
                // Rebuilds all 16 pieces from the saved lists, which share the piece index.
                for (int pent = 0; pent < 16; pent++)
                {
                    int color = saveData.color[pent];
                    mPents[pent] = new Pentomino('X', color, this);
                    for (int row = 0; row < 3; row++)
                    {
                        for (int column = 0; column < 3; column++)
                        {
                            // Same flat layout that SaveGame writes: nine values per piece,
                            // row-major.
                            mPents[pent].contents[row, column] = saveData.contents[column + 3 * row + 9 * pent];
                        }
                    }
                    mPents[pent].BoardX = saveData.boardX[pent];
                    mPents[pent].BoardY = saveData.boardY[pent];
                    mPents[pent].ScreenX = saveData.screenX[pent];
                    mPents[pent].ScreenY = saveData.screenY[pent];
                    mPents[pent].Locked = saveData.locked[pent];
                }

                // The grid is stored row-major, so cell [i, j] is entry 9·i + j.
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        sGrid[i, j] = saveData.grid[9 * i + j];
                    }
                }
                // Restoring the timer continues from the saved time rather than from zero.
                timerMS = saveData.MS;
                // These settings overwrite the player's current preferences with the ones saved
                // with the game.
                PendokuGame.prefs.Difficulty = saveData.diff;
                OptionsMenuScreen.currentDifficulty = (OptionsMenuScreen.Difficulty)saveData.diff;
                PendokuGame.prefs.HeatherMode = saveData.heatherMode;
                PendokuGame.prefs.FuzzyMode = saveData.fuzzyMode;
                PendokuGame.prefs.DebugMode = saveData.debugMode;
                PendokuGame.prefs.InvisibleTiles = saveData.invisbleTiles;
                PendokuGame.prefs.HighlightErrors = saveData.highlightErrors;
                PendokuGame.prefs.PuzzleMode = saveData.puzzleMode;
                PendokuGame.prefs.SymbolMode = saveData.symbolMode;
                // A restored grid that is already complete shows the win box on the next Update.
                youWon = validateGrid();
                return true;
            }
            return false; //could not load game cuz can't save
        }

        /// <summary>
        /// Save record written by SaveGame and read by LoadGame through XmlSerializer.
        /// </summary>
        [Serializable]
        public struct SaveGameData
        {
            /// <summary>
            /// Parallel lists indexed by piece number 0 to 15.
            /// </summary>
            public List<int> screenX;
            public List<int> screenY;
            public List<int> boardX;
            public List<int> boardY;
            public List<bool> locked;
            /// <summary>
            /// Nine values per piece, row-major, 144 entries in all.
            /// </summary>
            public List<int> contents;
            public List<int> piece;
            public List<int> color;
            /// <summary>
            /// All 81 cells of sGrid in row-major order.
            /// </summary>
            public List<int> grid;
            public int diff;
            public int MS;
            public bool highlightErrors;
            public bool heatherMode;
            public bool fuzzyMode;
            public bool invisbleTiles;
            public bool debugMode;
            public bool puzzleMode;
            public bool symbolMode;
        }
        /// <summary>
        /// Saves the game.
        /// </summary>
        /// <returns>Success</returns>
        public bool SaveGame()
        {
            
            // Writes the whole board, piece layout, timer and display settings; returns false when
            // no storage device is available.
            if (PendokuGame.canSave)
            {
                StorageContainer saveDevice = PendokuGame.StorageDevice.OpenContainer("Pendoku Savedata");
                SaveGameData saveData;
                saveData = new SaveGameData();

                saveData.grid = new List<int>();
                saveData.boardX = new List<int>();
                saveData.boardY = new List<int>();
                saveData.screenX = new List<int>();
                saveData.screenY = new List<int>();
                saveData.piece = new List<int>();
                saveData.color = new List<int>();
                saveData.contents = new List<int>();
                saveData.locked = new List<bool>();
                // Entries are added in piece order, and LoadGame reads them back by the same
                // index, so both loops must keep this order.
                for (int pent = 0; pent < 16; pent++)
                {
                    for (int row = 0; row < 3; row++)
                    {
                        for (int column = 0; column < 3; column++)
                        {
                            saveData.contents.Add(mPents[pent].contents[row, column]);
                        }
                    }
                    saveData.boardX.Add(mPents[pent].BoardX);
                    saveData.boardY.Add(mPents[pent].BoardY);
                    saveData.screenX.Add(mPents[pent].ScreenX);
                    saveData.screenY.Add(mPents[pent].ScreenY);
                    saveData.locked.Add(mPents[pent].Locked);
                    // The colour is saved from mTex and passed back to the Pentomino constructor
                    // on load.
                    saveData.color.Add(mPents[pent].mTex);
                }
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        saveData.grid.Add(sGrid[i, j]);
                    }
                }
                saveData.MS = timerMS;
                saveData.diff = PendokuGame.prefs.Difficulty;
                saveData.heatherMode = PendokuGame.prefs.HeatherMode;
                saveData.fuzzyMode = PendokuGame.prefs.FuzzyMode;
                saveData.debugMode = PendokuGame.prefs.DebugMode;
                saveData.invisbleTiles = PendokuGame.prefs.InvisibleTiles;
                saveData.highlightErrors = PendokuGame.prefs.HighlightErrors;
                saveData.puzzleMode = PendokuGame.prefs.PuzzleMode;
                saveData.symbolMode = PendokuGame.prefs.SymbolMode;
                string filename = Path.Combine(saveDevice.Path, "pendoku.sav");
                // FileMode.Create replaces any earlier save, so only one saved game exists.
                FileStream saveFile = File.Open(filename, FileMode.Create);
                XmlSerializer saveX = new XmlSerializer(typeof(SaveGameData));
                saveX.Serialize(saveFile, saveData);
                saveFile.Close();

                saveDevice.Dispose();
                return true; //game saved
            }
            return false; //not able to save
        }

        /// <summary>
        /// Root object of puzzles.dat as read by LoadPuzzleData.
        /// </summary>
        [Serializable]
        public struct DataFile
        {
            /// <summary>
            /// PickPuzzleFromData chooses one entry at random.
            /// </summary>
            public List<PuzzleData> puzzles;
        }
        /// <summary>
        /// Layout of one puzzle: 16 centre cells and the 3×3 contents of each piece.
        /// </summary>
        [Serializable]
        public struct PuzzleData
        {
            public List<int> boardX;
            public List<int> boardY;
            /// <summary>
            /// Flat contents of all 16 pieces, nine values each, read by PickPuzzleFromData as
            /// column + 3·row + 9·piece.
            /// </summary>
            public List<int> piece;
        }
        /// <summary>
        /// Returns a fixed rectangle for a 1280×720 screen whatever percent is passed, and
        /// LoadContent centres the grid inside it.
        /// </summary>
        protected Rectangle GetTitleSafeArea(float percent)
        {
            // The margin is 5% on each side of a 1280×720 screen. The rectangle starts at x = 64,
            // y = 36 and is 1152 by 648 px.
            int y = (int)(720 * .05); //These come from the XNA Title Safe Area Sample
            int x = (int)(1280 * .05);
            int height = (int)(720 * .90);
            int width = (int)(1280 * .90);
            
            Rectangle outRect = new Rectangle(x, y, width, height);
            return outRect;
        }


    }
}
