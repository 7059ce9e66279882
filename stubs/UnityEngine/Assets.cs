// Stands in for Unity's engine, which can't run here: resources, saved preferences, JSON, sound,
// animation and rendering objects.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        // From the Resources folder beside the program: a .json file is a TextAsset, an image a Sprite.
        public static Object Load(string path)
        {
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".json")) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".json") };
            if (File.Exists(file + ".png")) return new Sprite { name = Path.GetFileName(path) };
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public static class PlayerPrefs
    {
        static string file = System.Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? Path.Combine(System.AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, int> values;

        /// <summary>Not Unity's: the file the preferences are kept in, a setting (PLAYERPREFS_PATH); setting it reads them anew.</summary>
        public static string path
        {
            get { return file; }
            set { file = value; values = null; }
        }

        static Dictionary<string, int> Values
        {
            get { return values ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(file)) : new Dictionary<string, int>(); }
        }

        public static int GetInt(string key) { return Values.GetValueOrDefault(key); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(Values)); }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Not Unity's: what was played, for the host to show.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) { played.Add(clip); }
    }

    public class Animator : Behaviour
    {
        /// <summary>The length of every clip in the stand-in.</summary>
        public const float clipLength = 2f;
        /// <summary>Not Unity's: the state it starts in and comes back to, which the scene gives it.</summary>
        public string defaultState;
        string state;
        double until;

        public void SetTrigger(string name)
        {
            state = name;
            until = EngineLoop.now + clipLength;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(EngineLoop.now < until ? state : defaultState);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state) { this.state = state; }

        public bool IsName(string name) { return name == state; }
    }

    public class Shader : Object
    {
        /// <summary>Whether it runs on this machine's graphics, which whoever makes the shader knows.</summary>
        public bool isSupported = true;
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
    }

    public class Camera : Behaviour
    {
    }
}
