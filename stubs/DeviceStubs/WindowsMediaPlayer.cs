// Stand-in for the handheld's Windows Media Player interop library (WMPLib): only the members
// SoundHandle calls. play() hands the file to System.Media.SoundPlayer where a sound device exists.
using System.Media;

namespace WMPLib
{
    public interface WindowsMediaPlayer
    {
        string URL { get; set; }
        IWMPSettings settings { get; }
        IWMPControls controls { get; }
    }

    public interface IWMPSettings
    {
        int volume { get; set; }
    }

    public interface IWMPControls
    {
        void play();
    }

    public class WindowsMediaPlayerClass : WindowsMediaPlayer, IWMPSettings, IWMPControls
    {
        public string URL { get; set; }
        public int volume { get; set; }
        public IWMPSettings settings { get { return this; } }
        public IWMPControls controls { get { return this; } }

        public void play()
        {
            try
            {
                new SoundPlayer(URL).Play();
            }
            catch { }
        }
    }
}
