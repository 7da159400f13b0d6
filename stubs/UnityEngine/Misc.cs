// Stand-in for the Unity engine's services the game touches: log, camera, GUI skin, assets, sound and resources.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public class Camera : Behaviour
    {
        static Camera mainCamera;

        public static Camera main { get { return mainCamera ?? (mainCamera = new Camera()); } }

        /// <summary>
        /// Returns the point unchanged, unlike Unity, which projects it through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; }
    }

    public class GUISkin : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class Shader : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Empty here, so nothing plays; Unity creates a temporary AudioSource that plays the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0 || typeof(T) != typeof(TextAsset))
            {
                return null;
            }
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(files[0]) } as T;
        }
    }
}
