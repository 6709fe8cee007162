// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net (Xbox LIVE and system link sessions), which
// MonoGame does not have. There is no session service here: creating, finding or joining a
// session throws NetworkException, which callers catch.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message) { }
    }

    public class NetworkGamer : Gamer
    {
        public object Tag { get; set; }
    }

    public class LocalNetworkGamer : NetworkGamer { }

    public class GamerJoinedEventArgs : EventArgs
    {
        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    public class PacketWriter { }

    public class PacketReader { }

    public class AvailableNetworkSession
    {
        public string HostGamertag { get; private set; }
    }

    public class AvailableNetworkSessionCollection : IEnumerable<AvailableNetworkSession>, IDisposable
    {
        readonly List<AvailableNetworkSession> sessions = new List<AvailableNetworkSession>();

        public int Count { get { return sessions.Count; } }
        public IEnumerator<AvailableNetworkSession> GetEnumerator() { return sessions.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }
    }

    public class NetworkSession : IDisposable
    {
        const string NoService = "No network session service is available.";

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public IList<LocalNetworkGamer> LocalGamers { get; } = new List<LocalNetworkGamer>();
        public IList<NetworkGamer> AllGamers { get; } = new List<NetworkGamer>();
        public NetworkGamer Host { get; private set; }

        private NetworkSession() { }

        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            throw new NetworkException(NoService);
        }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers,
                                                             object searchProperties)
        {
            throw new NetworkException(NoService);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw new NetworkException(NoService);
        }

        /// <summary>
        /// Empty in this stub, whereas XNA's NetworkSession.Update sends and receives packets and
        /// raises GamerJoined and SessionEnded. Here those events are never raised, and since the
        /// constructor is private and every factory throws, no session instance is ever made.
        /// </summary>
        public void Update() { }

        public void Dispose() { }
    }
}
