using UnityEngine;

/// <summary>
/// Plays the click, move and check sounds through the AudioSource and clips the scene hands it.
/// One instance, made in the menu scene, lives through every scene load as GameController does.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource source;
    public AudioClip clickClip, moveClip, checkClip;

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
        source.PlayOneShot(clickClip);
    }

    public void OnMoveSound()
    {
        source.PlayOneShot(moveClip);
    }

    public void OnCheckMateSound()
    {
        source.PlayOneShot(checkClip);
    }
}
