#region

using UnityEngine;

#endregion

/// <summary>
/// Switches between three audio sources so that one track plays at a time, stopping the other two
/// whenever a track is chosen.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    /// <summary>
    /// Each value maps to one of the three AudioSource fields below.
    /// </summary>
    public enum Track
    {
        Menu,
        Ingame,
        Endgame
    }
    #region Fields
    public AudioSource menuMusic;
    public AudioSource ingameMusic;
    public AudioSource endgameMusic;
    #endregion

    #region Protected and Private Methods
    protected void Awake()
    {
        _instance = this;
    }
    #endregion

    #region Public Methods
    public void PlayMusic(Track track)
    {
        switch (track)
        {
            case Track.Menu:
                // Plays only if the track is stopped, so picking the current track again does not
                // restart it.
                if (!menuMusic.isPlaying)
                    menuMusic.Play();
                // The other two sources are stopped even if they are already silent, which leaves
                // exactly one track playing.
                ingameMusic.Stop();
                endgameMusic.Stop();
                break;
            // The Ingame and Endgame cases follow the same rule as Menu: start the chosen source
            // only if it is idle, and stop the rest.
            case Track.Ingame:
                menuMusic.Stop();
                if (!ingameMusic.isPlaying)
                    ingameMusic.Play();
                endgameMusic.Stop();
                break;
            case Track.Endgame:
                menuMusic.Stop();
                ingameMusic.Stop();
                if (!endgameMusic.isPlaying)
                    endgameMusic.Play();
                break;
        }
    }
    #endregion
}
