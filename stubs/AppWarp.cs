// Stand-in for the AppWarp multiplayer client library and its game server, which can't be had:
// a plain in-process server with rooms, the users in them and messages between them. Each
// WarpClient is one user; the device's own is GetInstance(), whose "WarpClient" object lives
// through scene loads and disconnects when destroyed. A second user is a second WarpClient in the
// same process. Listeners are told at once, on the caller's thread. It reaches no address.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AppWarp
{
    /// <summary>
    /// What a client is told about its requests and its room.
    /// </summary>
    public interface IWarpListener
    {
        void OnConnectDone(bool success);
        void OnCreateRoomDone(string roomId, bool success);
        void OnJoinRoomDone(string roomId, bool success);
        void OnUserJoinedRoom(string roomId, string userName);
        void OnUserLeftRoom(string roomId, string userName);
        void OnChatReceived(string sender, string message);
    }

    public class WarpClient
    {
        class Room
        {
            public string id;
            public int maxUsers;
            public Dictionary<string, object> properties;
            public readonly List<WarpClient> users = new List<WarpClient>();
        }

        class WarpClientObject : MonoBehaviour
        {
            public WarpClient client;

            void OnDestroy()
            {
                client.Disconnect();
                if (instance == client) instance = null;
            }
        }

        static WarpClient instance;
        static readonly List<Room> rooms = new List<Room>();
        static int roomsMade;
        readonly List<IWarpListener> listeners = new List<IWarpListener>();
        Room room;

        public string userName { get; private set; }

        public static WarpClient GetInstance()
        {
            if (instance == null)
            {
                instance = new WarpClient();
                var go = new GameObject("WarpClient");
                go.AddComponent<WarpClientObject>().client = instance;
                Object.DontDestroyOnLoad(go);
            }
            return instance;
        }

        public void AddListener(IWarpListener listener) => listeners.Add(listener);

        public void Connect(string user)
        {
            userName = user;
            listeners.ForEach(l => l.OnConnectDone(true));
        }

        public void CreateRoom(int maxUsers, Dictionary<string, object> properties)
        {
            var made = new Room { id = "room" + ++roomsMade, maxUsers = maxUsers, properties = properties };
            rooms.Add(made);
            listeners.ForEach(l => l.OnCreateRoomDone(made.id, true));
        }

        /// <summary>Joins a room with room left whose properties hold all of these.</summary>
        public void JoinRoomWithProperties(Dictionary<string, object> properties)
        {
            Join(rooms.FirstOrDefault(r => r.users.Count < r.maxUsers
                && properties.All(p => r.properties.TryGetValue(p.Key, out object v) && Equals(v, p.Value))), null);
        }

        public void JoinRoom(string roomId) => Join(rooms.FirstOrDefault(r => r.id == roomId && r.users.Count < r.maxUsers), roomId);

        void Join(Room found, string roomId)
        {
            if (found == null || userName == null)
            {
                listeners.ForEach(l => l.OnJoinRoomDone(roomId, false));
                return;
            }
            LeaveRoom();
            room = found;
            found.users.Add(this);
            listeners.ForEach(l => l.OnJoinRoomDone(found.id, true));
            foreach (WarpClient other in Others()) other.listeners.ForEach(l => l.OnUserJoinedRoom(found.id, userName));
        }

        /// <summary>Sends a message to the other users in the room.</summary>
        public void SendChat(string message)
        {
            foreach (WarpClient other in Others()) other.listeners.ForEach(l => l.OnChatReceived(userName, message));
        }

        void LeaveRoom()
        {
            if (room == null) return;
            Room left = room;
            room = null;
            left.users.Remove(this);
            if (left.users.Count == 0) rooms.Remove(left);
            foreach (WarpClient other in left.users.ToList()) other.listeners.ForEach(l => l.OnUserLeftRoom(left.id, userName));
        }

        public void Disconnect()
        {
            LeaveRoom();
            userName = null;
        }

        List<WarpClient> Others() => room == null ? new List<WarpClient>() : room.users.Where(u => u != this).ToList();
    }
}
