/*
 * Keeps the first instance alive across scene loads and destroys the GameObject of any later
 * instance that wakes while one already exists.
 */
using UnityEngine;

public class SoundSingleton : MonoBehaviour
{
    public static SoundSingleton Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != null)
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
    }
}
