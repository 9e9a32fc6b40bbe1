using System;
using WMPLib;

/// <summary>
/// Plays the alarm, wake-up and test sounds through Windows Media Player.
/// </summary>
public sealed class MediaPlayer : IDisposable
{
    private WindowsMediaPlayer player = new WindowsMediaPlayer();

    /// <summary>
    /// Sets the volume: a level of 0 to 100 percent, or -1 for the full (system) level.
    /// </summary>
    public void SetVolume(int level)
    {
        if (level < 0)
        {
            level = 100;
        }
        this.player.settings.volume = Math.Min(level, 100);
    }
    /// <summary>
    /// Opens a sound file to play.
    /// </summary>
    public void OpenFileMedia(string fileName)
    {
        this.player.URL = fileName;
    }
    public void StartMedia()
    {
        this.player.controls.play();
    }
    /// <summary>
    /// Stops playing.
    /// </summary>
    public void StopMedia()
    {
        this.player.controls.stop();
    }
    public bool MediaIsPlaying()
    {
        return this.player.playState == WMPPlayState.wmppsPlaying;
    }
    public void Dispose()
    {
        if (this.player != null)
        {
            this.player.close();
            this.player = null;
        }
    }
}
