/*
 * Keeps the loading screen's object alive across scene loads, so LoadingScreenHelper can find and
 * destroy it itself.
 */
using UnityEngine;

/**
 * Loading screen
 */
public class LoadingScreen : MonoBase 
{
    protected override void Awake ()
    {
        DontDestroyOnLoad(gameObject);
    }
}
