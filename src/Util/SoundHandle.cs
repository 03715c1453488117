/*
 * Plays notification sounds from a sound folder beside the executable through one Windows Media
 * Player COM object, created on first use and reused. Each public method picks a fixed .wav name,
 * and SoundPlay silently does nothing when main.soundPlay is false or the file is missing. Dispose
 * releases the COM object.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using WMPLib;

namespace MateOn.Util
{
    public class SoundHandle
    {
        private const string SOUND_PATH = "sound";

        MainForm main;
        private WindowsMediaPlayer player;

        public SoundHandle(MainForm main)
        {
            this.main = main;
        }

        public void SoundPlayLogin()
        {
            SoundPlay("login.wav");
        }

        public void SoundPlayBuddyLogin()
        {
            SoundPlay("buddy_login.wav");
        }

        public void SoundPlayMiniHompy()
        {
            SoundPlay("minihompy.wav");
        }

        public void SoundPlayRecvChat()
        {
            SoundPlay("recv_chat.wav");
        }

        public void SoundPlayRecvMail()
        {
            SoundPlay("recv_mail.wav");
        }

        public void SoundPlayRecvMemo()
        {
            SoundPlay("recv_memo.wav");
        }

        public void SoundPlayTransComp()
        {
            SoundPlay("trans_comp.wav");
        }

        void SoundPlay(string str)
        {
            if (!main.soundPlay)
                return;

            // For a module at C:\App\MateOn.exe and "login.wav", this builds
            // C:\App\sound\login.wav.
            str = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\" + SOUND_PATH + "\\" + str;
            if (!File.Exists(str))
                return;

            // Only created once a file actually exists, so a disabled or missing sound never
            // starts the COM player.
            if (player == null)
            {
                player = new WMPLib.WindowsMediaPlayerClass();
            }

            player.URL = str;
            player.settings.volume = 100;
            player.controls.play();
        }

        public void Dispose()
        {
            ReleaseCOMObjects();
        }

        private void ReleaseCOMObjects()
        {
            if (player != null)
            {
                // Drops every runtime reference to the COM object; clearing the field lets a later
                // SoundPlay create a new player.
                Marshal.FinalReleaseComObject(player);
                player = null;
                GC.Collect();
            }
        }
    }
}
