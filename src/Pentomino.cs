/*
 * Models one movable puzzle piece as a 3x3 block of digit cells that can sit free on the screen or
 * be placed on the 9x9 board held in GameplayScreen.sGrid. Update steps a rotation animation about
 * the player position and, once a quarter turn is reached, turns the cell block, moves the piece
 * to match and tries to snap it onto the board through putAt, fillIn and BoardToScreen, then
 * re-runs grid validation. Board coordinates name the board cell under the middle of the block, so
 * contents[j,i] maps to sGrid[boardY-1+j, boardX-1+i], and -2 marks a piece that is off the board.
 * clearOut must erase a piece's digits from sGrid before it moves or turns (startCW and startCCW
 * call it first), and putAt must succeed before fillIn writes them back. Draw chooses one of
 * several renderers from preferences and the locked, trans and highlight flags.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion


namespace Pendoku
{
    public class Pentomino
    {
        /// <summary>
        /// Indexed [row, column]; a positive entry is a digit and also selects its frame in the
        /// Digits strip, while 0 is an empty cell that is neither drawn, hit-tested nor written to
        /// the board.
        /// </summary>
        public int[,] contents; //for storing blocks of the grid
        /// <summary>
        /// Picks a 40-pixel-wide frame in the Tiles strip, starting at x = 40 * mTex.
        /// </summary>
        public int mTex; //this is the image used for this piece, from 0 to 11
        /// <summary>
        /// Board column and row of the block's middle cell; -2 means off the board, and fillIn and
        /// clearOut both test against -1 to detect it.
        /// </summary>
        int boardX, boardY; //these are for holding units positions
        /// <summary>
        /// Vector copy of screenX/screenY for the top-left corner; the ScreenX/ScreenY setters and
        /// BoardToScreen keep it in step, but direct writes to screenX/screenY do not.
        /// </summary>
        Vector2 screenPos; //position on whole screen in X's and Y's
        Vector2 origin;
        int screenX, screenY; //holding values to make updating easier

        int oldX;
        int oldY;
        bool highlight;
        bool trans;
        /// <summary>
        /// Radians of rotation still being animated; 0 means the piece is at rest, and the sign
        /// gives the direction (positive turns clockwise).
        /// </summary>
        float rotAngle;
        /// <summary>
        /// Copied from GameplayScreen.alpha each Update and used as the opacity of most draw calls.
        /// </summary>
        byte alpha;
        GameplayScreen parent;
        Matrix transMatrix; //made solely to fade images without changing sourceRect
        bool locked; //locks peices in place once they've been solved
        public int drawOrder;

        #region accessors

        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }

        public bool Trans
        {
            get { return trans; }
            set { trans = value; }
        }

        public bool Highlight
        {
            get { return highlight; }
            set { highlight = value; }
        }

        public int OldX
        {
            get { return oldX; }
            set { oldX = value; }
        }

        public int OldY
        {
            get { return oldY; }
            set { oldY = value; }
        }

        public int ScreenX
        {
            get { return screenX; }
            // Setting through the property also updates screenPos, unlike writing the field
            // directly.
            set { screenX = value; screenPos.X = value; }
        }

        public int ScreenY
        {
            get { return screenY; }
            set { screenY = value; screenPos.Y = value; }
        }

        public int BoardX
        {
            get { return boardX; }
            set {
                boardX = value;
                // Values of -2 or lower leave screenX alone; otherwise the top-left corner is
                // placed one cell up-left of the middle cell, e.g. value 1 puts it exactly at
                // GridLeft. screenPos is not touched here.
                if (boardX > -2) screenX = GameplayScreen.GridLeft + (PendokuGame.BlockSize * (value - 1)); 
            }
        }

        public int BoardY
        { 
            get { return boardY; }
            set { 
                boardY = value;
                if (boardY > -2) screenY = GameplayScreen.GridTop + (PendokuGame.BlockSize * (value - 1));
            }
        }
        #endregion


        public Pentomino()
        {
            drawOrder = 0;
            locked = false;
            trans = false;
            highlight = false;
            contents = new int[3,3];
        }

        /// <summary>
        /// Leaves the piece unplaced; the shape letter only decides whether a cell array is
        /// created, and the colour index becomes the tile frame.
        /// </summary>
        public Pentomino ( char whatKind, int mColor, GameplayScreen p)
        {
            drawOrder = 0;
            parent = p;
            alpha = GameplayScreen.alpha;
            locked = false;
            trans = false;
            highlight = false;
            rotAngle = 0;
            mTex = mColor;

            // The first group of letters each get an all-zero 3x3 array; the second group and any
            // other letter leave contents null.
            switch (whatKind)
            {
                case 'F' : contents = new int[3,3];
                    break;
                case 'P' : contents = new int[3,3];
                    break;
                case 'T' : contents = new int[3,3];
                    break;
                case 'U' : contents = new int[3,3];
                    break;
                case 'V' : contents = new int[3,3];
                    break;
                case 'W' : contents = new int[3,3];
                    break;
                case 'X' : contents = new int[3,3];
                    break;
                case 'Z' : contents = new int[3,3];
                    break;
                case 'J' : contents = new int[3,3];
                    break;
                case 'Q' : contents = new int[3,3];
                    break;
                case 'S' : contents = new int[3,3];
                    break;
                case 'G' :
                case 'H' :
                case 'I' :
                case 'K' :
                case 'L' :
                case 'M' :
                case 'N' :
                case 'O' :
                case 'R' :
                case 'Y' :
                    break;
            }
        }

        /// <summary>
        /// Builds a new array with t[r,c] = contents[2-c,r], a quarter turn clockwise:
        /// contents[0,0] (top-left) ends in t[0,2] (top-right), and the middle cell stays put.
        /// </summary>
        public void rotateClockwise()
        {
            int[,] t = new int[3,3];
            for ( int i = 0; i < 3; i++)
            {
                for ( int j = 0; j < 3; j++)
                {
                    t[j,i] = contents[2-i,j];
                }
            }
            contents = t;
        }
        /// <summary>
        /// Lifts the piece's digits off the board before the first 15-degree step, so the board
        /// never holds a turning piece.
        /// </summary>
        public void startCW()
        {
            clearOut();
            rotAngle = (float)(Math.PI / 12);
        }

        public void startCCW()
        {
            clearOut();
            rotAngle = -(float)(Math.PI / 12);
        }

        /// <summary>
        /// Runs once per frame: advances any rotation, finishes it at a quarter turn with a board
        /// snap, refreshes the fade values and pushes loose pieces off the grid.
        /// </summary>
        public void Update()
        {
            // Locked pieces only follow the shared alpha; they never rotate or move.
            if (locked)
            {
                alpha = GameplayScreen.alpha;
                return;
            }

            // Each frame adds another PI/12 (15 degrees) in the direction already under way, so an
            // animation begun by startCW keeps growing until it reaches PI/2.
            if (rotAngle != 0)
            {

                //rotate around player
                rotAngle += (Math.Sign(rotAngle) * (float)Math.PI / 12.0f);
            }

            if (Math.Abs(rotAngle) >= (float)(Math.PI / 2)) //do final rotation now
            {
                //transform screenPos and playerPos
                Vector2 axis = new Vector2((screenX + (int)(1.5 * PendokuGame.BlockSize)), (screenY + (int)(1.5 * PendokuGame.BlockSize))) - GameplayScreen.playerPosition;
                // The axis vector runs from the player to the block's centre, 1.5 cells in from
                // the top-left; turning it by exactly 90 degrees and adding the player position
                // back gives the new centre, and the top-left is re-derived from it.
                Matrix mtx = Matrix.CreateRotationZ(Math.Sign(rotAngle) * (float)(Math.PI / 2));
                axis = Vector2.Transform(axis, mtx);
                Vector2 newCenter = axis + GameplayScreen.playerPosition;
                screenX = (int)newCenter.X - (int)(1.5 * PendokuGame.BlockSize);
                screenY = (int)newCenter.Y - (int)(1.5 * PendokuGame.BlockSize);
                screenPos = new Vector2(screenX, screenY);

                // While something is held, the grip offset is recomputed so the held piece keeps
                // its new place relative to the player instead of jumping back.
                if (GameplayScreen.whichPieceAmIHolding >= 0)
                {
                    GameplayScreen.holdingX = (int)GameplayScreen.playerPosition.X - screenX; //necessary for holding peices to line up when player holds them
                    GameplayScreen.holdingY = (int)GameplayScreen.playerPosition.Y - screenY;
                }

                //now rotate the contents of the tile
                if (Math.Sign(rotAngle) > 0)
                {
                    // The cell array is turned only here, once, so the drawn animation and the
                    // stored shape agree after the quarter turn.
                    rotateClockwise();
                }
                else
                {
                    rotateCounter();
                }
                    
                // Resetting to 0 ends the animation and lets the push-off step below run on later
                // frames.
                rotAngle = 0;



                //don't forget to put them back down
                if ( ScreenX > GameplayScreen.GridLeft && ScreenX < GameplayScreen.GridRight 
                    && ScreenY > GameplayScreen.GridTop && ScreenY < GameplayScreen.GridBottom)
                {
                    // Marking the piece off the board first means a failed putAt cannot leave
                    // stale coordinates that clearOut would later erase.
                    boardX = -2;
                    boardY = -2; //to prevent putAt() from clearing out the wrong part of the grid
                    int trX = ScreenX + (int)(1.5*PendokuGame.BlockSize);
                    int trY = ScreenY + (int)(1.5*PendokuGame.BlockSize);
                    // The centre pixel is divided into board cells; with 40-pixel cells a centre
                    // 100 pixels right of GridLeft gives bX = 2, so the block covers columns 1 to
                    // 3.
                    int bX = (trX - GameplayScreen.GridLeft)/PendokuGame.BlockSize;
                    int bY = (trY - GameplayScreen.GridTop)/PendokuGame.BlockSize;
                    if (bX < 0) bX = 0;
                    if ( bY < 0) bY = 0;
                    // Snapping happens only when the centre cell is within 0..8 and no piece is
                    // held; otherwise the piece stays where it turned and validation is not re-run
                    // in this branch.
                    if (bX <= 8 && bY <= 8 && GameplayScreen.whichPieceAmIHolding < 0) //safety check
                    {
                        if (putAt(bX, bY)) 
                        { 
                            boardX = bX; 
                            boardY = bY; 
                            fillIn();
                            BoardToScreen();
                            // Validation is re-run after every finished rotation so the win flag
                            // reflects the new board contents.
                            GameplayScreen.youWon = GameplayScreen.validateGrid();
                        }
                        else //don't put it on the grid, but clamp their position to the screen bounds
                        {
                            // Keeps the whole 3-cell block inside a 1280 by 720 area.
                            if (screenX < 0) screenX = 0;
                            if ( screenY < 0) screenY = 0;
                            if (screenX > 1280 - (3*PendokuGame.BlockSize))
                                screenX = 1280 - (3*PendokuGame.BlockSize);
                            if (screenY > 720 - (3*PendokuGame.BlockSize))
                                screenY = 720 - (3*PendokuGame.BlockSize);
                            screenPos = new Vector2(screenX, screenY);
                            GameplayScreen.youWon = GameplayScreen.validateGrid();
                        }
                    }
                }
                else GameplayScreen.youWon = GameplayScreen.validateGrid();
            }

            // Both are reset every frame so a fade set elsewhere lasts only one frame.
            transMatrix = Matrix.Identity; //to keep color/alpha the same each frame
            alpha = GameplayScreen.alpha; //to keep color/alpha the same each frame


            {
                int GL = GameplayScreen.GridLeft;
                int GR = GameplayScreen.GridRight;
                int GT = GameplayScreen.GridTop;
                int GB = GameplayScreen.GridBottom;

                // Integer midpoint of the grid rectangle, used as the point loose pieces are
                // pushed away from.
                Vector2 center = new Vector2((GL + GR) / 2, (GT + GB) / 2);

                //if the piece overlaps the grid but is not placed on it and not being held:
                //push it away from the center of the board by 1/8 of its distance per frame
                if (ScreenX + 120 > GL && ScreenX < GR && ScreenY + 120 > GT && ScreenY < GB && BoardX == -2
                    && BoardY == -2 && GameplayScreen.whichPieceAmIHolding == -1 && rotAngle == 0)
                {
                    // Moves the corner by roughly one eighth of its offset from the grid centre
                    // each frame; an offset of (80, 0) gives len 80, theta 0 and a 10-pixel step
                    // right, and the step shrinks as the offset grows smaller due to integer
                    // truncation.
                    Vector2 difference = Vector2.Subtract(this.screenPos, center);
                    double theta = Math.Atan2(difference.Y, difference.X);

                    float len = difference.Length();

                    // Going through the ScreenX/ScreenY setters also updates screenPos.
                    this.ScreenX += (int)((len / 8) * Math.Cos(theta));
                    this.ScreenY += (int)((len / 8) * Math.Sin(theta));
                    this.screenPos = new Vector2(this.ScreenX, this.ScreenY);
                    
                }
            }
        }

        /// <summary>
        /// Writes t[2-c,r] = contents[r,c], a quarter turn counter-clockwise: contents[0,0]
        /// (top-left) ends in t[2,0] (bottom-left).
        /// </summary>
        public void rotateCounter()
        {
            int[,] t = new int[3,3];
            for (int i = 0; i < 3; i++)
            {
                for ( int j = 0; j < 3; j++)
                {
                    t[2-i,j] = contents[j,i];
                }
            }
            contents = t;
        }

        /// <summary>
        /// Checks every filled cell against the 0..8 board range and against occupied sGrid cells;
        /// on success it records the position and moves the piece to it but does not write digits,
        /// which is left to fillIn.
        /// </summary>
        public bool putAt(int bX, int bY)
        {
            for ( int i = 0; i < 3; i++ )
            {
                for ( int j = 0; j < 3; j++)
                {
                    if (contents[j,i] > 0 )
                    {
                        // A cell off the board rejects the placement while leaving boardX and
                        // boardY unchanged.
                        if ((bY-1+j) > 8 || (bY-1+j) < 0) return false;
                        if ((bX-1+i) > 8 || (bX-1+i) < 0) return false;
                        // Any non-zero board cell blocks placement, and here the piece is also
                        // marked off the board.
                        if ( GameplayScreen.sGrid[bY-1+j,bX-1+i] > 0) //not going to let you replace colors
                       {
                            boardX = -2;
                            boardY = -2;
                            return false;
                        }
                    }
                }
            }
            boardX = bX;
            boardY = bY;
            BoardToScreen();
            return true;
        }

        /// <summary>
        /// Inverse of the centre-cell mapping: top-left pixel = edge of grid + BlockSize * (board
        /// index - 1).
        /// </summary>
        private void BoardToScreen()
        {
            screenX = (PendokuGame.BlockSize*(boardX-1))+GameplayScreen.GridLeft;
            screenY = (PendokuGame.BlockSize*(boardY-1))+GameplayScreen.GridTop;
            screenPos = new Vector2(screenX, screenY);
        }

        /// <summary>
        /// Copies each filled cell's digit into sGrid; cells falling outside 0..8 are skipped one
        /// by one rather than rejecting the whole piece.
        /// </summary>
        public void fillIn()
        {
            // Either coordinate at -2 means the piece is not on the board, so nothing is written.
            if (boardX < -1 || boardY < -1)
            {
                return;
            }
            for ( int i = 0; i < 3; i++)
            {
                for ( int j = 0; j < 3; j++)
                {
                    if (contents[j,i] > 0 
                        && boardY-1+j >= 0 && boardY-1+j <= 8
                        && boardX-1+i >= 0 && boardX-1+i <= 8) //put the peice into the grid
                    {
                         GameplayScreen.sGrid[boardY+j-1,boardX+i-1] = contents[j,i];   
                    }
                }
            }
        }

        /// <summary>
        /// Erases this piece's cells from sGrid and marks it off the board, the counterpart of
        /// fillIn.
        /// </summary>
        public void clearOut()
        {
            if (locked)
                return;
            // Only returns early when both coordinates are off-board; a single -2 still runs the
            // loop, whose range checks skip the out-of-range cells.
            if (boardX < -1 && boardY < -1)
            {
                return;
            }
            // Nothing is cleared while a piece is held, and the board coordinates are then left as
            // they were.
            if (GameplayScreen.whichPieceAmIHolding >= 0)
                return;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (contents[j, i] > 0
                        && boardY - 1 + j >= 0 && boardY - 1 + j <= 8
                        && boardX - 1 + i >= 0 && boardX - 1 + i <= 8)
                    {
                        // Board cell (4,4), the middle of the 9x9 grid, is never zeroed by this
                        // method.
                        if (boardX-1+i == 4 && boardY-1+j == 4) 
                            continue;
                        GameplayScreen.sGrid[boardY + j - 1, boardX + i - 1] = 0;
                    }
                }
            }
            boardX = -2;
            boardY = -2; //get it off the grid, so the program won't think it's still inside

        }

        /// <summary>
        /// Overwrites each filled cell that lies on the board with the digit currently in sGrid at
        /// that spot; cells off the board keep their own values.
        /// </summary>
        public void pickUp()
        {
            for ( int i = 0; i < 3; i++)
            {
                for ( int j = 0; j < 3; j++)
                {
                    if ( contents[j,i] > 0
                        && boardY-1+j >= 0 && boardY-1+j <= 8
                        && boardX-1+i >= 0 && boardX-1+i <= 8)
                    {
                        contents[j,i] = GameplayScreen.sGrid[boardY+j-1,boardX+i-1];
                    }
                }
            }
        }

        /// <summary>
        /// Hit test: true only when the point falls inside the 120-pixel box and on a non-empty
        /// cell.
        /// </summary>
        public bool isOver(float mX, float mY)
        {
            int x = (int)mX;
            int y = (int)mY;
            if ( x < screenX)
            {
                return false;
            }
            if ( x > screenX+120)
            {
                return false;
            }
            if (y < screenY)
            {
                return false;
            }
            if (y > screenY+120)
            {
                return false;
            }
            // Converts to a cell index with 40-pixel cells, e.g. a point 85 pixels right and 10
            // down gives tX = 2, tY = 0; a point exactly at the right edge gives tX = 3 and is
            // rejected by the range check below.
            int tX = (x - screenX) / 40;
            int tY = (y - screenY) / 40;
            
            if ( tY > 2 || tX > 2 || tY < 0 || tX < 0)
            {
                return false;
            }
            if (contents[tY,tX] == 0)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Here j is the column and i the row, so contents[i,j] is the same cell the other
        /// renderers read as contents[j,i].
        /// </summary>
        public void DrawLocked(SpriteBatch s)
        {
            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (contents[i, j] > 0)
                    {
                        // The coloured tile frame is drawn first, then the digit, then a grey
                        // overlay and the screws on top.
                        Rectangle sourceRect = new Rectangle(40 * mTex, 0, 40, 40);
                        Rectangle destRect = new Rectangle(screenX + 40 * j,
                            screenY + 40 * i, 40, 40);

                        s.Draw(GameplayScreen.Tiles, destRect, sourceRect, new Color(Color.White, alpha));

                        if (!PendokuGame.prefs.PuzzleMode)
                        {
                            // Digit 1 uses the first 40-pixel frame, so the frame offset is (digit
                            // - 1) * 40.
                            sourceRect = new Rectangle(40 * (contents[i, j] - 1), 0, 40, 40);
                            destRect = new Rectangle(screenX + 40 * j,
                                screenY + 40 * i, 40, 40);

                            s.Draw(GameplayScreen.Digits, destRect, sourceRect, new Color(Color.White, alpha));
                        }
                        // A 40 percent grey wash over the cell marks it as locked.
                        s.Draw(ScreenManager.Blank, destRect, new Color(Color.Gray, 0.4f));


                        sourceRect = new Rectangle(0, 0, 40, 40);
                        s.Draw(GameplayScreen.Screws, destRect, new Color(255, 255, 255, (int)alpha));
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the digits, in light grey, with no coloured tile; locked pieces also get
        /// their screws.
        /// </summary>
        public void DrawInvis ( SpriteBatch s )
        {
            for ( int i = 0; i < 3; i++)
            {
                for ( int j = 0; j < 3; j++)
                {
                    if (contents[j,i] > 0)
                    {
                        int c = contents[j,i];
                        Rectangle sourceRect = new Rectangle(40*(c-1),0,40,40);
                        Rectangle destRect = new Rectangle(screenX+40*i,
                            screenY+40*j,40,40);

                        s.Draw(GameplayScreen.Digits, destRect,sourceRect,new Color(220,220,220,(int)alpha));

                        //if it's locked, draw the lock as in DrawLocked
                        if (locked)
                        {
                            sourceRect = new Rectangle(0, 0, 40, 40);
                            s.Draw(GameplayScreen.Screws, destRect, new Color(255, 255, 255, (int)alpha));
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Renderer priority: invisible-tiles preference, then locked, then trans, then highlight,
        /// and only otherwise the normal rotating draw below.
        /// </summary>
        public void Draw (SpriteBatch s)
        {
            if (PendokuGame.prefs.InvisibleTiles) { DrawInvis(s); return; }

            if (locked) { DrawLocked( s); return; }
            if (trans) { DrawTrans(s); return; }
            if (highlight) { DrawHilite(s); return; }

            for ( int i = 0; i < 3; i++)
            {
                for ( int j =0; j < 3; j++)
                {
                    if (contents[j,i] > 0)
                    {
                        Rectangle sourceRect = new Rectangle(40 * mTex, 0, 40, 40);
                        Rectangle destRect = new Rectangle(screenX + 40 * i,
                            screenY + 40 * j, 40, 40);

                        origin = GameplayScreen.playerPosition; //rotation center is player's position (postion of MouseState)
                        Vector2 tmpDest = new Vector2((screenX+40*i), (screenY+40*j));
                        Matrix m = Matrix.CreateRotationZ(rotAngle);
                        Vector2 dest = Vector2.Transform(tmpDest, m);
                        dest += origin;
                        // SpriteBatch places the texture point origin at dest, so with rotAngle 0
                        // the cell's top-left lands exactly at tmpDest; during a turn both the
                        // position and the sprite rotate by rotAngle about the player.
                        s.Draw(GameplayScreen.Tiles, dest, sourceRect, new Color(160,170,180,(int)alpha),rotAngle,origin,1.0f,SpriteEffects.None,0.0f);

                        if (!PendokuGame.prefs.PuzzleMode)
                        {
                            // Digits are skipped in puzzle mode, leaving only the coloured tiles.
                            sourceRect = new Rectangle(40 * (contents[j, i] - 1), 0, 40, 40);
                            destRect = new Rectangle(screenX + 40 * i,
                                screenY + 40 * j, 40, 40);

                            s.Draw(GameplayScreen.Digits, dest, sourceRect, new Color(220, 220, 220, (int)alpha), rotAngle, origin, 1.0f, SpriteEffects.None, 0.0f);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Same rotating draw as the normal path but with a full white tint, so the piece looks
        /// brighter.
        /// </summary>
        public void DrawHilite ( SpriteBatch s )
        {
            for ( int i = 0; i < 3; i++)
            {
                for ( int j =0; j < 3; j++)
                {
                    if (contents[j,i] > 0)
                    {
                        Rectangle sourceRect = new Rectangle(40*mTex,0,40,40);
                        Rectangle destRect = new Rectangle(screenX+40*i,
                            screenY+40*j,40,40);
                        
                        origin = GameplayScreen.playerPosition; //rotation center is player's position (postion of MouseState)
                        Vector2 tmpDest = new Vector2((screenX+40*i), (screenY+40*j));
                        Matrix m = Matrix.CreateRotationZ(rotAngle);
                        Vector2 dest = Vector2.Transform(tmpDest, m);
                        dest += origin;

                        s.Draw(GameplayScreen.Tiles, dest,sourceRect , new Color(255,255,255,(int)alpha),rotAngle,origin,1.0f,SpriteEffects.None,0.0f);

                        if (!PendokuGame.prefs.PuzzleMode)
                        {
                            sourceRect = new Rectangle(40 * (contents[j, i] - 1), 0, 40, 40);
                            destRect = new Rectangle(screenX + 40 * i,
                                screenY + 40 * j, 40, 40);

                            s.Draw(GameplayScreen.Digits, dest, sourceRect, new Color(255, 255, 255, (int)alpha), rotAngle, origin, 1.0f, SpriteEffects.None, 0.0f);
                        }
                    }

                }
            }
        }



        /// <summary>
        /// Uses a fixed opacity of 150 instead of the shared alpha, so the preview stays visible
        /// regardless of the global fade.
        /// </summary>
        public void DrawTrans ( SpriteBatch s) //draw for the semi-transparent peices that show you where they're going
        {
            for ( int i = 0; i < 3; i++)
            {
                for ( int j =0; j < 3; j++)
                {
                    if (contents[j,i] > 0)
                    {
                        Rectangle sourceRect = new Rectangle(40*mTex,0,40,40);
                        Rectangle destRect = new Rectangle(screenX+40*i,
                            screenY+40*j,40,40);

                        origin = GameplayScreen.playerPosition; //rotation center is player's position (postion of MouseState)
                        Vector2 tmpDest = new Vector2((screenX+40*i), (screenY+40*j));
                        Matrix m = Matrix.CreateRotationZ(rotAngle);
                        Vector2 dest = Vector2.Transform(tmpDest, m);
                        dest += origin;
                        
                        s.Draw(GameplayScreen.Tiles, dest, sourceRect, new Color(220,220,220,150), rotAngle, origin, 1.0f, SpriteEffects.None, 0.0f);

                        if (!PendokuGame.prefs.PuzzleMode)
                        {
                            sourceRect = new Rectangle(40 * (contents[j, i] - 1), 0, 40, 40);
                            destRect = new Rectangle(screenX + 40 * i,
                                screenY + 40 * j, 40, 40);

                            s.Draw(GameplayScreen.Digits, dest, sourceRect, new Color(255, 255, 255, 150), rotAngle, origin, 1.0f, SpriteEffects.None, 0.0f);
                        }
                    }

                }
            }

        }
    }


}
