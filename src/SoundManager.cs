using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the click, move and check sounds. One instance, made in the menu scene, lives through
/// every scene load as GameController does. The host has no audio, so each sound is kept in played.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    [HideInInspector]
    public List<string> played = new List<string>();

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

    public void OnClickSound()
    {
        played.Add("click");
    }

    public void OnMoveSound()
    {
        played.Add("move");
    }

    public void OnCheckMateSound()
    {
        played.Add("check");
    }
}
