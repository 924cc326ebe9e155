// Device stand-in for Xamarin.Essentials: its netstandard build throws on every call the app makes,
// so the vibrator and the speech engine are played by lines of text on standard output.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate()
        {
            Console.WriteLine("(vibrates)");
        }

        public static void Vibrate(TimeSpan duration)
        {
            Console.WriteLine($"(vibrates {duration.TotalSeconds} s)");
        }
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text)
        {
            Console.WriteLine($"(says: {text})");
            return Task.CompletedTask;
        }
    }

    public static class Permissions
    {
    }
}
