using UnityEngine;

/// <summary>
/// The spinner shown over the screen while a scene loads or an online opponent is awaited. One
/// instance, made in the menu scene, lives through every scene load, so a scene can hide what the
/// previous one showed.
/// </summary>
public class LoadingIndicator : MonoBehaviour
{
    public static LoadingIndicator instance;
    public GameObject loadingPanel;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ShowLoading()
    {
        TweenAlpha.Begin(loadingPanel, 0.2f, 1f);
    }

    public void HideLoading()
    {
        TweenAlpha.Begin(loadingPanel, 0.2f, 0f);
    }
}
