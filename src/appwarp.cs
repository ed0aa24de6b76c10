using UnityEngine;
using AppWarp;

/// <summary>
/// The online client, on the lobby's "Appward" object with the Listener, both disabled until
/// GameController.OnBtnOnlinePlayPressed enables them. It connects under the stored user name; the
/// Listener then finds or makes a room for the bet. It lives on through the game scene's load.
/// </summary>
public class appwarp : MonoBehaviour
{
    /// <summary>
    /// Runs when the lobby has loaded, while the component is still disabled: the lobby is idle
    /// until Play, so the loading panel GameController showed goes.
    /// </summary>
    void Awake()
    {
        LoadingIndicator.instance.HideLoading();
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        LoadingIndicator.instance.ShowLoading();
        WarpClient client = WarpClient.GetInstance();
        client.AddListener(GetComponent<AssemblyCSharp.Listener>());
        client.Connect(PlayerPrefs.GetString("UserName", "Guest"));
    }
}
