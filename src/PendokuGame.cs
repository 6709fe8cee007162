/*
 * Sets up the game, keeps the shared static state that screens read (preferences, high scores, the
 * storage device, volumes, screen metrics), and loads and saves settings. The constructor builds
 * audio, graphics and the screen manager, which starts on the splash screen. Initialize then fills
 * default preferences and empty score lists before any stored files can replace them. LoadSettings
 * and SaveSettings either use an already connected storage device or ask the Guide to pick one;
 * their callbacks read or write XML in named containers. Update plays the background songs in turn
 * and, once loading completes, applies the stored volumes a single time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace Pendoku
{
    public class PendokuGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        ScreenManager screenManager;

        public Gamer gamer;
        public static AudioEngine engine;
        public static SoundBank soundBank;
        public static WaveBank waveBank;
        /// <summary>
        /// Working copies of the stored volumes; setVolume and Update push them to the audio
        /// category "Default" and to MediaPlayer.
        /// </summary>
        public static float SfxVolume = 1;
        public static float MusicVolume = 1;

        /// <summary>
        /// Lets Update apply the loaded volumes on one tick only, the first one after
        /// loadSettingsComplete turns true.
        /// </summary>
        private bool volumeSet = false;
        /// <summary>
        /// SplashScreen sets this to the pad that pressed Start or A; LoadSettingsCallback uses it
        /// to pick the signed-in gamer whose gamertag becomes the default name.
        /// </summary>
        public static PlayerIndex player;

        public static int ScreenWidth = 0;
        public static int ScreenHeight = 0;
        public static int GridSize;
        /// <summary>
        /// LoadContent sets BlockSize to 40, which gives GridSize 9 * 40 = 360 and Scale 40 / 40 =
        /// 1.
        /// </summary>
        public static int BlockSize = 40;
        public static PrefFile    prefs;
        public static HighScoreFile scores;
        public Song[] BGM;
        public int songIndex;

        /// <summary>
        /// Characters put into on-screen prompt text, as deviceNeedsFixed does with AButton and
        /// BButton.
        /// </summary>
        public static char AButton  = (char)127;
        public static char BButton  = (char)128;
        public static char XButton  = (char)129;
        public static char YButton  = (char)130;
        public static char LBumper  = (char)131;
        public static char RBumper  = (char)132;

        /// <summary>
        /// Cleared when no connected device is chosen or the player declines to pick one, after
        /// which LoadSettings and SaveSettings skip storage; SetStorageDeviceCallback sets it again
        /// once a connected device is present.
        /// </summary>
        public static bool canSave = true;
        public static bool ControllerUnplugged = false;
        public static bool isPlaying = true;
        /// <summary>
        /// Music latch: Update sets it while a song plays and moves to the next song only when
        /// playback has stopped with it still set. LoadSettingsCallback also sets it, so the first
        /// song starts on the next Update.
        /// </summary>
        public static bool onlyOnce = false;

        public static bool loadSettingsComplete = false;

        /// <summary>
        /// Shared by every load, save and save-game check; it stays null until a storage device
        /// selector call returns a device.
        /// </summary>
        public static StorageDevice StorageDevice = null;
        public static IAsyncResult result = null;

        //super hacky, do not do this kids, should inherit screen/blockmap sizes, this is a per-screen/mapset
        //should have changed this back in preproduction if I had known I'd need it this way to handle both platforms.
        public static float Scale;

        public static bool deviceExists()
        {
            if (StorageDevice != null &&
                StorageDevice.IsConnected)
                return true;
            return false;
        }

        /// <summary>
        /// Writes preferences only. FileMode.Create replaces any existing player.dat, and the
        /// method returns false without writing when no connected device exists.
        /// </summary>
        public static bool savePrefs()
        {
            if (deviceExists())
            {
                using (StorageContainer container = StorageDevice.OpenContainer("Pendoku Preferences"))
                {
                    string filename = Path.Combine(container.Path, "player.dat");
                    using (FileStream f = File.Open(filename, FileMode.Create))
                    {
                        XmlSerializer xml = new XmlSerializer(typeof(PrefFile));
                        xml.Serialize(f, prefs);
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// prefs is a struct stored in a static field, so these assignments change it in place.
        /// FuzzyMode and FuzzyModeUnlocked are not set here, so they keep their zero-initialised
        /// value of false.
        /// </summary>
        private static void MakePrefs()
        {
            prefs.Background = 4;
            prefs.defaultName = string.Empty;
            prefs.DeviousUnlocked = false;
            prefs.Difficulty = 0;
            prefs.Frobnicate = false;
            prefs.FrobnicateUnlocked = false;
            prefs.HighlightErrors = true;
            prefs.HeatherMode = false;
            prefs.HeatherModeUnlocked = false;
            prefs.DebugMode = false;
            prefs.DebugModeUnlocked = false;
            prefs.InvisibleTiles = false;
            prefs.InvisibleTilesUnlocked = false;
            prefs.SymbolMode = false;
            prefs.SymbolModeUnlocked = false;
            prefs.PuzzleMode = false;
            prefs.PuzzleModeUnlocked = false;
            prefs.musicVolume = 1f;
            prefs.sfxVolume = 1f;
            prefs.anythingUnlocked = false;
        }

        /// <summary>
        /// Empty lists let scores be added and serialized before any scores.dat is read; a loaded
        /// file replaces the whole struct.
        /// </summary>
        public static void MakeScores()
        {
            scores.EasList = new List<PendokuGame.HighScore>();
            scores.MedList = new List<PendokuGame.HighScore>();
            scores.DifList = new List<PendokuGame.HighScore>();
            scores.DevList = new List<PendokuGame.HighScore>();
        }

        public PendokuGame()
        {
            Console.WriteLine("Splash Screen Exited");


            Components.Add(new GamerServicesComponent(this));
            Components.Add(new NetworkHighScoresComponent(this));

            Content.RootDirectory = "Content";

            // Audio files are found by joining the content root with a backslash, giving paths
            // such as Content\pendoku.xgs.
            engine = new AudioEngine(Content.RootDirectory + "\\pendoku.xgs");
            soundBank = new SoundBank(engine, Content.RootDirectory + "\\Sound Bank.xsb");
            waveBank = new WaveBank(engine, Content.RootDirectory + "\\Wave Bank.xwb");

            graphics = new GraphicsDeviceManager(this);
            // Set the window size for windows releases.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // The handler can replace these 1280x720 preferences with a fullscreen 1920x1080 mode.
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
            screenManager = new ScreenManager(this);

            Components.Add(screenManager);

            // The splash screen is the first screen; it adds the background and main menu itself
            // when a pad is pressed.
            screenManager.AddScreen(new SplashScreen());
        }

        protected override void Initialize()
        {
            // base.Initialize comes first so the components are set up, then defaults are filled
            // and setVolume pushes the default volume of 1 for both sound and music.
            base.Initialize();
            MakePrefs();
            MakeScores();
            setVolume();
        }

        protected override void LoadContent()
        {
            // Update advances the index before each song, so the first one played is BGM1.
            songIndex = -1;
            // Songs play in this array order; with IsRepeating false each song ends, so Update can
            // move on to the next one.
            BGM = new Song[] { Content.Load<Song>("BGM1"), Content.Load<Song>("BGM2"), Content.Load<Song>("BGM3"), Content.Load<Song>("BGM4") };
            MediaPlayer.IsRepeating = false;

            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Get the boundaries of the display - width and height.
            Viewport viewport = GraphicsDevice.Viewport;
            ScreenWidth = viewport.Width;
            ScreenHeight = GraphicsDevice.Viewport.Height;
            BlockSize = 40;
            GridSize = BlockSize * 9;
            Scale = (float)BlockSize / 40f;
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Move on to next song once current song is finished
            if (MediaPlayer.GameHasControl)
            {
                // Trace: songIndex starts at -1, so the first stop with onlyOnce set plays index 0
                // (BGM1). After BGM4, at index 3, the index becomes 4, which is more than 3, so it
                // wraps to 0. Clearing onlyOnce keeps a stopped state from skipping songs on later
                // ticks.
                if (MediaPlayer.State != MediaState.Playing && onlyOnce)
                {
                    onlyOnce = false;

                    songIndex++;
                    if (songIndex > BGM.Count() -1)
                        songIndex = 0;
                    MediaPlayer.Play(BGM[songIndex]);
                }

                if (MediaPlayer.State == MediaState.Playing)
                    onlyOnce = true;

            }

            base.Update(gameTime);

            //if logic, ASAP on a loadsettingscomplete tick
            if (loadSettingsComplete && !volumeSet)
            {
                SfxVolume = prefs.sfxVolume;
                MusicVolume = prefs.musicVolume;

                engine.GetCategory("Default").SetVolume(SfxVolume);
                MediaPlayer.Volume = MusicVolume;

                volumeSet = true;
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public static void setVolume()
        {
            SfxVolume = prefs.sfxVolume;
            MusicVolume = prefs.musicVolume;

            engine.GetCategory("Default").SetVolume(SfxVolume);
            MediaPlayer.Volume = MusicVolume;
        }

        /// <summary>
        /// Three paths: a connected device loads at once, a missing device opens the selector, and
        /// with saving off the defaults are marked as loaded right away.
        /// </summary>
        public static void LoadSettings()
        {
            // Only try to view preferences if storage device exists.
            if (canSave)
            {
                if (StorageDevice != null && StorageDevice.IsConnected)
                {
                    LoadSettingsCallback(null);
                }
                else
                {
                    // The selector returns at once; LoadSettingsCallback runs later with the
                    // result, and loadSettingsComplete stays false until it does.
                    Guide.BeginShowStorageDeviceSelector(LoadSettingsCallback, null);
                }
            }
            else
            {
                loadSettingsComplete = true;
                MainMenuScreen.needsUpdated = true;
                setVolume();
            }
        }


        /// <summary>
        /// Does nothing when canSave is false, so changes stay in memory only.
        /// </summary>
        public static void SaveSettings()
        {
            if (canSave)
            {
                if (StorageDevice != null && StorageDevice.IsConnected)
                {
                    SaveSettingsCallback(null);
                }
                else
                {
                    Guide.BeginShowStorageDeviceSelector(SaveSettingsCallback, null);
                }
            }
        }

        /// <summary>
        /// A null result comes from LoadSettings when a device is already connected;
        /// SetStorageDeviceCallback then only checks that device again and sets canSave.
        /// </summary>
        private static void LoadSettingsCallback(IAsyncResult result)
        {
            SetStorageDeviceCallback(result);

            if (canSave)
            {

                // A missing player.dat or scores.dat leaves the defaults from MakePrefs and
                // MakeScores in place.
                using (StorageContainer container = StorageDevice.OpenContainer("Pendoku Preferences"))
                {
                    string filename = Path.Combine(container.Path, "player.dat");
                    if (File.Exists(filename))
                        {
                            using (FileStream f = File.Open(filename, FileMode.Open))
                            {
                                XmlSerializer xml = new XmlSerializer(typeof(PrefFile));
                                prefs = (PrefFile)xml.Deserialize(f);
                            }
                        }
                }

                using (StorageContainer container = StorageDevice.OpenContainer("Pendoku High Scores"))
                {
                    string filename = Path.Combine(container.Path, "scores.dat");
                    if (File.Exists(filename))
                    {
                        using (FileStream f = File.Open(filename, FileMode.Open))
                        {
                            XmlSerializer xml = new XmlSerializer(typeof(HighScoreFile));
                            scores = (HighScoreFile)xml.Deserialize(f);
                        }
                    }
                }
            }
            else
            {
                canSave = false;

                // Asks the player to pick a device only while the first load is still pending.
                if (!loadSettingsComplete)
                {
                    deviceNeedsFixed();
                }

                loadSettingsComplete = true;
            }

            // Both branches end here, so the background, the menu refresh flag and the volumes
            // always follow the preferences, loaded or default.
            isPlaying = false;
            onlyOnce = true;
            // Background is stored as an int and cast to the background enum; the default from
            // MakePrefs is 4.
            BackgroundScreen.SetBackground((BackgroundScreen.BGType)prefs.Background);
            loadSettingsComplete = true;
            MainMenuScreen.needsUpdated = true;

            setVolume();

            // The default name is taken from the signed-in gamer on the chosen pad; if none
            // matches, the previous name stays.
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == player)
                    prefs.defaultName = gamer.Gamertag;
            }
        }

        public static void deviceNeedsFixed()
        {
            string button1 = AButton + ": Yes " + BButton + ": No";
            // Uses the params constructor, so the three strings become three centred lines in the
            // box.
            MessageBoxScreen confirmSignInMessageBox = new MessageBoxScreen("No storage device selected!", "Select one now?", button1);
            confirmSignInMessageBox.Accepted += pickDeviceYes;
            confirmSignInMessageBox.Cancelled += pickDeviceNo;
            // Static code reaches the screen manager through Program.game, as this method has no
            // instance of its own.
            Program.game.screenManager.AddScreen(confirmSignInMessageBox);
        }

        private static void pickDeviceYes(object sender, EventArgs e)
        {
            pickDevice();
        }

        private static void pickDeviceNo(object sender, EventArgs e)
        {
            canSave = false;
        }

        public static void pickDevice()
        {
            Guide.BeginShowStorageDeviceSelector(SetStorageDeviceCallback, null);
        }

        /// <summary>
        /// With a null or unfinished result the current device is kept, and canSave is set again
        /// from whether that device is connected.
        /// </summary>
        public static void SetStorageDeviceCallback(IAsyncResult result)
        {
            if (result != null && result.IsCompleted)
            {
                StorageDevice = Guide.EndShowStorageDeviceSelector(result);
            }
            if (StorageDevice != null &&
        StorageDevice.IsConnected)
                canSave = true;
            else
                canSave = false;
        }

        /// <summary>
        /// Writes both preferences and scores, and FileMode.Create replaces the old files. With no
        /// connected device the player is asked to pick one, and that choice only sets the device,
        /// so nothing is written until the next save.
        /// </summary>
        private static void SaveSettingsCallback(IAsyncResult result)
        {
            if (result != null && result.IsCompleted)
            {
                StorageDevice = Guide.EndShowStorageDeviceSelector(result);
            }
            if (StorageDevice != null &&
                StorageDevice.IsConnected)
            {
                using (StorageContainer container = StorageDevice.OpenContainer("Pendoku Preferences"))
                {
                    string filename = Path.Combine(container.Path, "player.dat");
                    using (FileStream f = File.Open(filename, FileMode.Create))
                    {
                        XmlSerializer xml = new XmlSerializer(typeof(PrefFile));
                        xml.Serialize(f, prefs);
                    }
                }

                using (StorageContainer container = StorageDevice.OpenContainer("Pendoku High Scores"))
                {
                    string filename = Path.Combine(container.Path, "scores.dat");
                    using (FileStream f = File.Open(filename, FileMode.Create))
                    {
                        XmlSerializer xml = new XmlSerializer(typeof(HighScoreFile));
                        xml.Serialize(f, scores);
                    }
                }
            }
            else
            {
                deviceNeedsFixed();
            }
        }

        /// <summary>
        /// Opens the save-data container only to test for pendoku.sav, then disposes it; without a
        /// connected device this returns false.
        /// </summary>
        public static bool checkForSaveGame()
        {
            if (StorageDevice != null &&
                StorageDevice.IsConnected)
            {
                StorageContainer container = StorageDevice.OpenContainer("Pendoku Savedata");
                string filename = Path.Combine(container.Path, "pendoku.sav");
                bool savegameexists = File.Exists(filename);
                container.Dispose();
                return savegameexists;
            }
            else
                return false;
        }

        /// <summary>
        /// Ordered by TimeInMS alone, so sorting a list puts the lowest time first; the flags are
        /// not part of the order.
        /// </summary>
        [Serializable]
        public class HighScore : IComparable<HighScore>
        {
            public int TimeInMS;
            public string Name;
            public bool HighlightErrors;
            public bool Frobnicated;
            public bool Heathered;
            public bool Invised;
            public bool Symboled;
            public bool Puzzled;
            public bool Fuzzy;

            public int CompareTo(HighScore other)
            {
                return TimeInMS.CompareTo(other.TimeInMS);
            }
        }

        /// <summary>
        /// Serialized as a whole to scores.dat; MakeScores gives all four lists empty instances.
        /// </summary>
        [Serializable]
        public struct HighScoreFile
        {
            public List<HighScore> EasList;
            public List<HighScore> MedList;
            public List<HighScore> DifList;
            public List<HighScore> DevList;
        }

        /// <summary>
        /// Serialized as a whole to player.dat; being a struct, assigning a deserialized value to
        /// prefs replaces every field at once.
        /// </summary>
        [Serializable]
        public struct PrefFile
        {
            public int Difficulty;
            public int Background;
            public string defaultName;

            public bool Frobnicate;
            public bool FrobnicateUnlocked;

            public bool DeviousUnlocked;

            public bool HighlightErrors;
            public bool HeatherMode;
            public bool HeatherModeUnlocked;

            public bool DebugMode;
            public bool DebugModeUnlocked;

            public bool InvisibleTiles;
            public bool InvisibleTilesUnlocked;

            public bool PuzzleMode;
            public bool PuzzleModeUnlocked;

            public bool FuzzyMode;
            public bool FuzzyModeUnlocked;

            public bool SymbolMode;
            public bool SymbolModeUnlocked;

            public float musicVolume;
            public float sfxVolume;

            public bool anythingUnlocked;
        }

        /// <summary>
        /// Every supported 1920x1080 mode overwrites the settings, so the last listed one wins and
        /// its format is used; if the adapter has none, the 1280x720 window from the constructor
        /// stays.
        /// </summary>
        private void graphics_PreparingDeviceSettings(
            object sender,
            PreparingDeviceSettingsEventArgs e)
        {
            foreach (DisplayMode fsdm in
            GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (fsdm.Width == 1920 && fsdm.Height == 1080)
                {
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat =
                        fsdm.Format;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight =
                        fsdm.Height;
                    e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth =
                        fsdm.Width;
                    e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen = true;
                }
            }
        }
    }
}
