// A plain stand-in for the Unity engine, not the engine itself: time, input, assets, logging and
// the few components that the game's scripts use. Setting the time and the mouse, and registering
// assets, are the engine's part, which the example plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; set; }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        // Screen points are world points: the canvas is drawn one to one on the screen
        public static Vector3 mousePosition { get; set; }

        // No keyboard reaches the stand-in
        public static bool GetKey(KeyCode key)
        {
            return false;
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        // min included, max excluded
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }

    // What the engine's Resources folder would hold, registered by path
    public static class Resources
    {
        private static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (assets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            return null;
        }
    }

    // Logs go to the error stream, so that what a run prints stays readable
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

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Rows count from the bottom
        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }
    }

    // No animation runs in the stand-in
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }
    }

    // No sound device reaches the stand-in
    public class AudioSource : Behaviour
    {
        public void Play()
        {
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }
}
