// Stand-in for Google Play Games for Unity (GooglePlayGames): the local user (LocalAccount) is signed in.
// A quick game's real-time room connects you with one loopback peer, "Opponent", who sends back to you
// each message you send to all but the finish (PACKET.FIN). Room events and messages reach the listener on a
// later engine frame, through a hidden object that outlives scene loads.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser
    {
        public bool authenticated { get; internal set; } = true;
    }

    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        public LoopbackRealTimeClient RealTime { get; } = new LoopbackRealTimeClient();

        public void Authenticate(Action<bool> callback)
        {
            localUser.authenticated = true;
            callback(true);
        }

        internal void SignOut()
        {
            localUser.authenticated = false;
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant
    {
        internal Participant(string participantId, string displayName)
        {
            ParticipantId = participantId;
            DisplayName = displayName;
        }

        public string ParticipantId { get; }
        public string DisplayName { get; }
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnPeersConnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public class LoopbackRealTimeClient
    {
        // Runs what was posted on an earlier frame, in order.
        class Courier : MonoBehaviour
        {
            internal readonly List<KeyValuePair<int, Action>> posted = new List<KeyValuePair<int, Action>>();

            void Update()
            {
                while (posted.Count > 0 && posted[0].Key < Engine.Frame)
                {
                    Action action = posted[0].Value;
                    posted.RemoveAt(0);
                    action();
                }
            }
        }

        Courier courier;
        RealTimeMultiplayerListener listener;
        bool connected;
        Participant self;
        readonly Participant opponent = new Participant("p_2", "Opponent");

        bool Connected
        {
            get { return connected && courier != null; }
        }

        void Post(Action action)
        {
            if (courier == null)
            {
                var holder = new GameObject("RealTimeRoom");
                UnityEngine.Object.DontDestroyOnLoad(holder);
                courier = holder.AddComponent<Courier>();
            }
            courier.posted.Add(new KeyValuePair<int, Action>(Engine.Frame, action));
        }

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            this.listener = listener;
            connected = false;
            self = new Participant("p_1", LocalAccount.Name);
            Post(() => listener.OnRoomSetupProgress(20f));
            Post(() =>
            {
                connected = true;
                listener.OnPeersConnected(new[] { opponent.ParticipantId });
                listener.OnRoomConnected(true);
            });
        }

        public void ShowWaitingRoomUI()
        {
        }

        public bool IsRoomConnected()
        {
            return Connected;
        }

        public Participant GetSelf()
        {
            return Connected ? self : null;
        }

        // Self first: you are the room's first participant.
        public List<Participant> GetConnectedParticipants()
        {
            return Connected ? new List<Participant> { self, opponent } : new List<Participant>();
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            // A real opponent never sends the master's finish (PACKET.FIN) back.
            if (!Connected || data[0] == (byte)PriveLio.MultiPlayer.PACKET.FIN)
            {
                return;
            }
            RealTimeMultiplayerListener to = listener;
            byte[] copy = (byte[])data.Clone();
            Post(() => to.OnRealTimeMessageReceived(reliable, opponent.ParticipantId, copy));
        }

        public void LeaveRoom()
        {
            if (listener == null)
            {
                return;
            }
            RealTimeMultiplayerListener left = listener;
            listener = null;
            connected = false;
            if (courier != null)
            {
                courier.posted.Clear();
            }
            Post(left.OnLeftRoom);
        }
    }
}
