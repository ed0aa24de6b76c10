using UnityEngine;
using AppWarp;

/// <summary>
/// The online client, on the lobby's "Appward" object with the Listener, both disabled until
/// GameController.OnBtnOnlinePlayPressed enables them. It connects under the stored user name; the
/// Listener then finds or makes a room for the bet. It lives on through the game scene's load.
/// </summary>
public class appwarp : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        LoadingIndicator.instance.ShowLoading();
        WarpClient client = WarpClient.GetInstance();
        client.AddListener(GetComponent<AssemblyCSharp.Listener>());
        client.Connect(PlayerPrefs.GetString("UserName", "Guest"));
    }
}
