// Stand-in for WMPLib.WindowsMediaPlayer (the Windows Media Player control that plays the phone's
// sounds). No sound device is driven here: the player keeps its URL, volume and play state as the
// real one reports them. As with the real player's default autoStart, setting URL starts playing.
namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPlaying = 3
    }

    public interface IWMPSettings
    {
        /// <summary>0 to 100.</summary>
        int volume { get; set; }
        bool autoStart { get; set; }
    }

    public interface IWMPControls
    {
        void play();
        void stop();
    }

    public class WindowsMediaPlayer
    {
        private readonly Settings settingsPart = new Settings();
        private readonly Controls controlsPart;
        private string url = string.Empty;

        public WindowsMediaPlayer()
        {
            controlsPart = new Controls(this);
        }

        public WMPPlayState playState { get; private set; }

        public string URL
        {
            get { return url; }
            set
            {
                url = value ?? string.Empty;
                playState = url.Length == 0 ? WMPPlayState.wmppsUndefined : (settingsPart.autoStart ? WMPPlayState.wmppsPlaying : WMPPlayState.wmppsStopped);
            }
        }

        public IWMPSettings settings
        {
            get { return settingsPart; }
        }

        public IWMPControls controls
        {
            get { return controlsPart; }
        }

        /// <summary>Stops and lets go of the media.</summary>
        public void close()
        {
            url = string.Empty;
            playState = WMPPlayState.wmppsUndefined;
        }

        private sealed class Settings : IWMPSettings
        {
            private int volumeLevel = 50;

            public int volume
            {
                get { return volumeLevel; }
                set { volumeLevel = System.Math.Max(0, System.Math.Min(100, value)); }
            }

            public bool autoStart { get; set; } = true;
        }

        private sealed class Controls : IWMPControls
        {
            private readonly WindowsMediaPlayer player;

            public Controls(WindowsMediaPlayer player)
            {
                this.player = player;
            }

            public void play()
            {
                if (player.url.Length != 0)
                {
                    player.playState = WMPPlayState.wmppsPlaying;
                }
            }

            public void stop()
            {
                if (player.url.Length != 0)
                {
                    player.playState = WMPPlayState.wmppsStopped;
                }
            }
        }
    }
}
