// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices (Xbox LIVE services), which
// MonoGame does not have. Nobody is signed in, the licence answers trial (unpaid) unless a test
// sets SimulateTrialMode, the marketplace sells nothing, the storage device selector picks the one
// folder-backed device, and the keyboard dialog is a prompt on the console.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        AtMenu,
        VersusComputer,
        DifficultyEasy,
        DifficultyMedium,
        DifficultyHard,
        DifficultyExtreme,
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public abstract class Gamer
    {
        static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();

        /// <summary>Nobody signs in here: the list is always empty.</summary>
        public static IList<SignedInGamer> SignedInGamers { get { return signedIn.AsReadOnly(); } }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        /// <summary>
        /// The licence answer: trial, as an unpaid copy. Only a test's own call sets it otherwise.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>There is no marketplace: nothing is sold.</summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        /// <summary>Chooses the one device at once and calls the callback.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((DoneResult)result).Value;
        }

        /// <summary>
        /// Shows the title and description on the console and reads one line from standard input;
        /// end of input means the dialog was cancelled (null).
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
                                                          string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine(title);
            Console.Write(description + " ");
            return Complete(Console.ReadLine(), callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((DoneResult)result).Value;
        }

        static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            DoneResult result = new DoneResult(value, state);
            if (callback != null)
                callback(result);
            return result;
        }

        class DoneResult : IAsyncResult
        {
            public readonly object Value;

            public DoneResult(object value, object state)
            {
                Value = value;
                AsyncState = state;
            }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
