/*
 * Plays the scan feedback sounds: the system question sound for success, and two WAV files from a
 * sounds folder beside the program for errors and cancelled packages. Instance lazily creates one
 * shared object, and its constructor builds both file players.
 */
using System;
using System.Media;
using System.IO;
using System.Reflection;

namespace DopravaBaliky
{
    class SoundHelper
    {
        private string ERROR1_PATH;
        private string ERROR2_PATH;
        SoundPlayer Err1Player;
        SoundPlayer Err2Player;

        static SoundHelper _instance;

        /// <summary>
        /// Created on first access; later calls return the same object and players.
        /// </summary>
        public static SoundHelper Instance
        {
            get 
            {
                if (_instance == null)
                    _instance = new SoundHelper();

                return _instance;
            }
        }

        public SoundHelper()
        {
            // CodeBase is a file URI; removing the file:\ prefix (file: under Mono) leaves a path
            // SoundPlayer can open.
            string spath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase), @"sounds\error1.wav");
            spath = spath.Replace("file:\\", "").Replace("file:", "");
            ERROR1_PATH = spath;

            Err1Player = new SoundPlayer(ERROR1_PATH);
            
            spath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase), @"sounds\error2.wav");
            spath = spath.Replace("file:\\", "").Replace("file:", "");
            ERROR2_PATH = spath;

            Err2Player = new SoundPlayer(ERROR2_PATH);
        }

        public void PlayOK()
        {
            SystemSounds.Question.Play();
        }
        
        public void PlayError()
        {
            // SoundPlayer.Play does not make the caller wait for the sound to finish.
            Err1Player.Play();
        }

        public void PlayStorno()
        {
            Err2Player.Play();
        }
    }
}
