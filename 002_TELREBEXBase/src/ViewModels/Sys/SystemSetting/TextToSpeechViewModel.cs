using System;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows;
using Common.Utils;
using TELREBEX.Base.Data;
using TELREBEX.Base.Models.Settings;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace TELREBEX.Base.ViewModels.Sys.SystemSetting
{
    /// <summary>
    /// Text to speech settings: the voice, volume, speed and prompts the operation pages speak,
    /// the same SpeechSettingModel instance they read through SerializeUtils.
    /// </summary>
    public class TextToSpeechViewModel : NotificationObject
    {
        public DelegateCommand SaveCommand { get; private set; }

        /// <summary>
        /// The names of the voices installed on this machine.
        /// </summary>
        public string[] Voices { get; private set; }

        public SpeechSettingModel Setting { get; private set; }

        public TextToSpeechViewModel()
        {
            SaveCommand = new DelegateCommand(Save);
            using (var synthesizer = new SpeechSynthesizer())
            {
                Voices = synthesizer.GetInstalledVoices().Select(v => v.VoiceInfo.Name).ToArray();
            }
            Setting = SerializeUtils.Get<SpeechSettingModel>();
        }

        private void Save()
        {
            try
            {
                SerializeUtils.Save<SpeechSettingModel>();
                MessageBox.Show(Language.Get("Lang.SaveSuccess"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
