/*
 * Holds the game's sound clips and the tagged music source behind the static ac, and keeps the
 * sound and music switches in step with the saved game stats. Awake looks up the objects tagged
 * Music and GameController, so both must exist by then. It sets the music to the game-over volume
 * and then applies the saved settings. Effects play as one-shots on this object's own AudioSource
 * only while sound is on.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController ac;

    [SerializeField]
    private AudioClip beep;

    [SerializeField]
    private AudioClip go;

    [SerializeField]
    private AudioClip buttonSound;

    [SerializeField]
    private AudioClip touchMe;

    [SerializeField]
    private AudioClip pleaseHoldTheLine;

    [SerializeField]
    private AudioClip sight;

    [SerializeField]
    private AudioClip gameOver;

    [SerializeField]
    private AudioClip scoreCount;

    [SerializeField]
    private AudioClip excellent;

    [SerializeField]
    private AudioClip highScore;

    [SerializeField]
    private AudioClip gemCollected;

    [SerializeField]
    private AudioClip coinCollected;

    [SerializeField]
    private AudioClip continueGame;

    [SerializeField]
    private AudioClip dcComplete;

    [SerializeField]
    private AudioClip shield;

    private bool isSoundOn = true;
    private bool isMusicOn = true;

    private const float PLAY_MUSIC_VOLUME = 0.7f;
    private const float GAME_OVER_MUSIC_VOLUME = 0.3f;

    private AudioSource music;
    private Controller c;

    public void Awake()
    {
        ac = this;
        music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
        c = GameObject.FindGameObjectWithTag("GameController").GetComponent<Controller>();
        SetMusicVolumeToGameOverLevel();
        // Both setters write the loaded value back and save it again. TurnMusicOn also starts or
        // stops the music according to that value.
        TurnSoundOn(c.GetGameStats().IsSoundOn);
        TurnMusicOn(c.GetGameStats().IsMusicOn);
    }

    public void TurnSoundOn(bool on)
    {
        isSoundOn = on;
        c.GetGameStats().IsSoundOn = on;
        c.GetGameStats().SaveSoundOn();
    }

    public bool IsSoundOn()
    {
        return isSoundOn;
    }

    public void TurnMusicOn(bool on)
    {
        isMusicOn = on;

        // The music plays at whatever volume was set last; on startup that is the game-over level
        // of 0.3.
        if (isMusicOn)
            music.Play();
        else
            music.Stop();

        c.GetGameStats().IsMusicOn = on;
        c.GetGameStats().SaveMusicOn();
    }

    public void MuteMusic()
    {
        // Stops playback without changing isMusicOn or the saved setting, so UnmuteMusic can
        // resume it.
        music.Stop();
    }

    public void UnmuteMusic()
    {
        // Resumes only if music is switched on; while it is off this does nothing.
        if (isMusicOn)
            music.Play();
    }

    public void SetMusicVolumeToPlayLevel()
    {
        music.volume = PLAY_MUSIC_VOLUME;
    }

    public void SetMusicVolumeToGameOverLevel()
    {
        music.volume = GAME_OVER_MUSIC_VOLUME;
    }

    public bool IsMusicOn()
    {
        return isMusicOn;
    }

    private void PlayAudio(AudioClip clip, float volume = 1f)
    {
        if (isSoundOn)
        {
            // The component is fetched on each call, so this GameObject needs its own AudioSource.
            AudioSource effectsSource = GetComponent<AudioSource>();
            // PlayOneShot lets several effect clips overlap on the same source.
            effectsSource.PlayOneShot(clip, volume);
        }
    }

    public void PlayBeep()
    {
        PlayAudio(beep);
    }

    public void PlayGo()
    {
        PlayAudio(go);
    }

    public void PlayButtonPressed()
    {
        PlayAudio(buttonSound);
    }

    public void PlayDCComplete()
    {
        PlayAudio(dcComplete);
    }
    /// <summary>
    /// Uses the gem clip, which the wings, haste and score-x2 sounds below also share.
    /// </summary>
    public void PlayCharCollected()
    {
        PlayAudio(gemCollected);
    }

    public void PlayTouchMe()
    {
        PlayAudio(touchMe);
    }

    public void PlaySight()
    {
    }

    public void PlayGameOver()
    {
        PlayAudio(gameOver);
    }

    public void PlayScoreCount()
    {
        PlayAudio(scoreCount);
    }

    public void PlayPleaseHoldTheLine()
    {
        PlayAudio(pleaseHoldTheLine);
    }

    public void PlayExcellent()
    {
        PlayAudio(excellent);
    }

    public void PlayHighScore()
    {
        PlayAudio(highScore);
    }

    public void PlayGemCollected()
    {
        PlayAudio(gemCollected);
    }

    public void PlayCoinCollected()
    {
        PlayAudio(coinCollected);
    }

    public void PlayContinueGame()
    {
        PlayAudio(continueGame);
    }

    public void PlayAdsRemoved()
    {
        // Reuses the continue-game clip.
        PlayAudio(continueGame);
    }

    public void PlayShieldCollected()
    {
        // The volume scale of 3 plays this clip louder than the default of 1 used elsewhere.
        PlayAudio(shield, 3);
    }
    public void PlayWingsCollected()
    {
        PlayAudio(gemCollected);
    }
    public void PlayHasteCollected()
    {
        PlayAudio(gemCollected);
    }
    public void PlayScoreX2Collected()
    {
        PlayAudio(gemCollected);
    }
}
