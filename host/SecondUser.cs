using System.Collections.Generic;
using System.Linq;
using AppWarp;
using UnityEngine;

/// <summary>
/// The other player's device in online play: a second user of the AppWarp stand-in, driven by
/// typed lines ("SecondUser Join 200", "SecondUser Move 12,28", "SecondUser Move 52,60,q" for a
/// promotion, "SecondUser Leave"). What it receives is kept for the screen.
/// </summary>
public class SecondUser : MonoBehaviour, IWarpListener
{
    readonly WarpClient client = new WarpClient();
    public readonly List<string> received = new List<string>();
    Dictionary<string, object> bet;

    void Awake()
    {
        client.AddListener(this);
    }

    void OnDestroy()
    {
        client.Disconnect();
    }

    /// <summary>Joins a room for the bet, or makes one and waits in it.</summary>
    public void Join(int coins)
    {
        bet = new Dictionary<string, object> { { "bet", coins } };
        client.Connect("SecondUser");
    }

    /// <summary>Sends a move "from,to" with an optional promotion piece q, b, r or n.</summary>
    public void Move(string move)
    {
        string[] parts = move.Split(',');
        string piece = parts.Length > 2 ? parts[2] : "";
        client.SendChat(parts[0] + "," + parts[1] + "," + string.Join(",", "qbrn".Select(p => piece == p.ToString() ? 1 : 0)));
    }

    public void Leave()
    {
        client.Disconnect();
    }

    public void OnConnectDone(bool success) => client.JoinRoomWithProperties(bet);

    public void OnCreateRoomDone(string roomId, bool success) => client.JoinRoom(roomId);

    public void OnJoinRoomDone(string roomId, bool success)
    {
        if (!success) client.CreateRoom(2, bet);
    }

    public void OnUserJoinedRoom(string roomId, string userName) => received.Add(userName + " joined");

    public void OnUserLeftRoom(string roomId, string userName) => received.Add(userName + " left");

    public void OnChatReceived(string sender, string message) => received.Add(message);
}
