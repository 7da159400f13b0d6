/*
 * Holds sound clip references on one scene component and publishes the most recently awoken one
 * through the static instance. Clips play through SoundUtils.PlaySound, which skips a null clip
 * and plays at the world origin, at full volume by default. Music.Play only logs the track name.
 */
using UnityEngine;

public class SoundFxManager : MonoBehaviour
{
    public static SoundFxManager instance;

    public AudioClip FreeKey, UseKey, SingleStone, FailToMatch, DestroyObstacle, ClearPetBox, Spring, StartGame, MovesBonus;
    public AudioClip WinGame, LoseGame, HarvestCollected, BoosterSelected, UseBooster1, UseBooster2, UseBooster3, UseBooster4;
    public AudioClip RocketLaunch, RocketExplosion, BoosterReady;
    public AudioClip killChain, spawn;
    public AudioClip[] lineBurn;

    void Awake()
    {
        instance = this;
    }

    public void KillChain()
    {
        SoundUtils.PlaySound(killChain);
    }

    public void PlaySpawn()
    {
        SoundUtils.PlaySound(spawn);
    }

    public void PlayLineBurn(int index)
    {
        if (lineBurn != null && lineBurn.Length > 0)
        {
            // Out-of-range indices are clamped: with three clips, 5 plays lineBurn[2] and -1 plays
            // lineBurn[0].
            SoundUtils.PlaySound(lineBurn[Mathf.Clamp(index, 0, lineBurn.Length - 1)]);
        }
    }
}

public static class SoundUtils
{
    public static void PlaySound(AudioClip clip, float volume = 1)
    {
        if (clip != null)
        {
            AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
        }
    }
}

public static class Music
{
    public static void Play(MusicTrackKind track, bool loop)
    {
        Debug.Log("Music " + track + ": no clip");
    }
}
