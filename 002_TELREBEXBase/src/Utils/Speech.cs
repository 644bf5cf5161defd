/*
 * Speaks a message asynchronously through one shared synthesizer, first applying the rate, volume
 * and voice from the given settings.
 */
using TELREBEX.Base.Models.Settings;
using System;
using System.Speech.Synthesis;

namespace TELREBEX.Base.Utils
{
    public class Speech
    {
        private static SpeechSynthesizer speak = new SpeechSynthesizer();
        public static void SpeakAsync(SpeechSettingModel speechSettingModel, string message)
        {
            try
            {
                speak.Rate = speechSettingModel.Speed;
                speak.Volume = speechSettingModel.Volume;
                speak.SelectVoice(speechSettingModel.Voice);

                // Any failure in applying the settings or starting speech is swallowed, so callers
                // get no error.
                speak.SpeakAsync(message);
            }
            catch (Exception)
            {
            }
        }
    }
}
