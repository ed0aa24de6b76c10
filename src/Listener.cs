using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using AppWarp;

namespace AssemblyCSharp
{
    /// <summary>
    /// Answers the online client: joins a room for GameStage.bet, or makes one and waits for a
    /// second user. When two users are in the room the game starts: the room's maker is
    /// GameStage.masterRoom and plays white. In the game it hands the other user's moves and
    /// leaving to ChessOnlineManager.
    /// </summary>
    public class Listener : MonoBehaviour, IWarpListener
    {
        bool madeRoom;

        Dictionary<string, object> Bet()
        {
            return new Dictionary<string, object> { { "bet", GameStage.bet } };
        }

        public void OnConnectDone(bool success)
        {
            if (success)
            {
                WarpClient.GetInstance().JoinRoomWithProperties(Bet());
            }
            else
            {
                new MobileNativeMessage("Online", "Could not connect");
            }
        }

        public void OnCreateRoomDone(string roomId, bool success)
        {
            madeRoom = true;
            WarpClient.GetInstance().JoinRoom(roomId);
        }

        public void OnJoinRoomDone(string roomId, bool success)
        {
            if (!success)
            {
                WarpClient.GetInstance().CreateRoom(2, Bet());
            }
            else if (madeRoom)
            {
                GameStage.gStage = GameStage.GStage.GameWaitUser;
            }
            else
            {
                StartGame(false);
            }
        }

        public void OnUserJoinedRoom(string roomId, string userName)
        {
            StartGame(true);
        }

        public void OnUserLeftRoom(string roomId, string userName)
        {
            if (GameStage.isStarted && ChessOnlineManager.instance != null)
            {
                ChessOnlineManager.instance.OnOpponentLeft();
            }
        }

        public void OnChatReceived(string sender, string message)
        {
            if (GameStage.isStarted && ChessOnlineManager.instance != null)
            {
                ChessOnlineManager.instance.OnPositionReceived(message);
            }
        }

        void StartGame(bool master)
        {
            GameStage.masterRoom = master;
            GameStage.isStarted = true;
            GameStage.gStage = GameStage.GStage.GamePlay;
            SceneManager.LoadScene("_GameT1_2_Online");
        }
    }
}
