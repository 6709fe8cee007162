/*
 * Holds at most one NetworkSession, either created as a player match or joined from a search. A
 * join takes the first session found whose host gamertag has not been joined before. Every new
 * session gets the gamer-joined and session-ended handlers. Each joining gamer is tagged with a
 * fresh PendokuGame.HighScoreFile, and a session that ends is disposed and cleared. Failures are
 * recorded in errorMessage instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;



namespace Pendoku
{
    public class NetworkHighScoresComponent : GameComponent
    {

        private const int maxGamers = 16;

        private NetworkSession networkSession;

        private string errorMessage;

        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();
        /// <summary>
        /// Host gamertags of sessions already joined; JoinSession skips any found session whose
        /// host is listed, so later calls move on to new hosts.
        /// </summary>
        List<string> whoHaveISeen = new List<string>();

        public NetworkHighScoresComponent(Game game)
            : base(game)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            bool trialMode = Guide.IsTrialMode;

            base.Update(gameTime);
        }

        void CreateSession()
        {
            try
            {
                // One local gamer, room for maxGamers in total. If this throws, the message goes
                // to errorMessage and networkSession keeps its earlier value.
                networkSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, maxGamers);
                HookSessionEvents();
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }

        void UpdateNetworkSession()
        {

            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
            }

            // Session events such as SessionEnded are raised during this call, and that handler
            // disposes the session and sets the field to null, hence the check that follows.
            networkSession.Update();


            // Make sure the session has not ended.
            if (networkSession == null)
                return;

            // Update other players
            foreach (NetworkGamer gamer in this.networkSession.AllGamers)
            {
            }
        }

        /// <summary>
        /// Event handler notifies us when a new gamer has joined the session.
        /// </summary>
        void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            // Each gamer who joins gets its own new HighScoreFile as its Tag.
            e.Gamer.Tag = new PendokuGame.HighScoreFile();
        }


        /// <summary>
        /// Event handler notifies us when the network session has ended.
        /// </summary>
        void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
                errorMessage = e.EndReason.ToString();
                networkSession.Dispose();
                networkSession = null;

        }

        /// <summary>
        /// Called after every create or join, because each new NetworkSession object needs its own
        /// handlers.
        /// </summary>
        void HookSessionEvents()
        {
            networkSession.GamerJoined += GamerJoinedEventHandler;
            networkSession.SessionEnded += SessionEndedEventHandler;
        }

        bool JoinSession()
        {
            // Search for sessions.
            try
            {
                // Searches player-match sessions, the kind CreateSession makes, for up to 4 local
                // gamers; the collection is disposed when the search block ends.
                using (AvailableNetworkSessionCollection availableSessions =
                    NetworkSession.Find(NetworkSessionType.PlayerMatch, 4, null))
                {
                    // Returns false with a message when nothing is found. It also returns false,
                    // with no new message, when every host found has already been joined.
                    if (availableSessions.Count == 0)
                    {
                        errorMessage = "No network sessions found.";
                        return false;
                    }

                    foreach (AvailableNetworkSession foundSession in availableSessions)
                    {

                        if (!whoHaveISeen.Contains(foundSession.HostGamertag))
                        {
                            networkSession = NetworkSession.Join(foundSession);

                            HookSessionEvents();

                            // Only the first unseen session is joined, and its host is recorded
                            // after the join succeeds.
                            whoHaveISeen.Add(networkSession.Host.Gamertag);
                            return true;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            return false;
        }

    }
}
