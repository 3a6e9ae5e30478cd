// Stand-in for the Unity engine's sound devices, console, application paths and Resources folder.
// Sounds are not played: each one prints a line instead.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Component
    {
        /// <summary>Prints "sound NAME volume V", V being AudioListener.volume × volumeScale.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip) Debug.Log(FormattableString.Invariant($"sound {clip.name} volume {AudioListener.volume * volumeScale:0.###}"));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>Does nothing, as in a built player.</summary>
        public static void Break() { }
    }

    public static class Application
    {
        public static string dataPath = Directory.GetCurrentDirectory();
        public static string persistentDataPath = Directory.GetCurrentDirectory();
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public static class Resources
    {
        /// <summary>The file dataPath/Resources/path.* as a TextAsset, else null.</summary>
        public static Object Load(string path)
        {
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
        }
    }
}
