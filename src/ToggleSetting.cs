/*
 * Binds an on/off UI toggle to one game-state flag: Start reads the MasterVolume or HapticFeedback
 * flag, and Toggle flips the local state, updates the image and writes the flag back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSetting : MonoBehaviour
{
    public Settings setting;

    public GameObject image;
    
    bool currentState = false;

    // Use this for initialization
    void Start ()
    {
        switch (setting)
        {
            case Settings.MasterVolume:
                currentState = GameState.AudioEnabled;
                break;
            case Settings.HapticFeedback:
                currentState = GameState.HapticFeedback;
                break;
        }

        UpdateImage();
    }
    
    
    // Update is called once per frame
    void Update ()
    {

	}

    public void Toggle()
    {
        currentState = !currentState;

        UpdateImage();
        UpdateSetting();
    }

    void UpdateImage()
    {
        // The image is shown while the state is off, so it marks the disabled setting.
        if (image != null)
            image.SetActive(!currentState);
    }

    void UpdateSetting()
    {
        // Music, Sound and Generic only flip the local state and image; nothing is written to
        // GameState for them.
        switch (setting)
        {
            case Settings.MasterVolume:
                GameState.AudioEnabled = currentState;
                break;
            case Settings.HapticFeedback:
                GameState.HapticFeedback = currentState;
                break;
            case Settings.Generic:
                break;
        }
    }

    public enum Settings
    {
        Music,
        Sound,
        MasterVolume,
        HapticFeedback,

        Generic,
    }
}
