// Stands in for Unity's engine, which can't run here: transforms, maths, time, screen and the log.
using System.Collections.Generic;

namespace UnityEngine
{
    // Positions are kept in world space; a parent only groups its children.
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// Kept apart from the parent's scale, unlike Unity, where a child's size is its localScale
        /// times its parents'.
        /// </summary>
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        // Turns it to face the target, its up kept toward the world's up.
        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            double yaw = System.Math.Atan2(d.x, d.z) / 2;
            double pitch = -System.Math.Atan2(d.y, System.Math.Sqrt(d.x * d.x + d.z * d.z)) / 2;
            rotation = new Quaternion((float)(System.Math.Cos(yaw) * System.Math.Sin(pitch)), (float)(System.Math.Sin(yaw) * System.Math.Cos(pitch)),
                (float)(-System.Math.Sin(yaw) * System.Math.Sin(pitch)), (float)(System.Math.Cos(yaw) * System.Math.Cos(pitch)));
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        // Rotates the vector: v + 2w(q x v) + 2 q x (q x v).
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return System.Math.Abs(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * System.Math.Clamp(t, 0f, 1f); }
        public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
        public static float Max(float a, float b) { return System.Math.Max(a, b); }
        public static int Min(int a, int b) { return System.Math.Min(a, b); }
        public static int Min(params int[] values) { return System.Linq.Enumerable.Min(values); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The upper bound is excluded.
        public static int Range(int min, int max) { return min < max ? random.Next(min, max) : min; }

        // Both bounds are included.
        public static float Range(float min, float max) { return min + (max - min) * random.Next(0x1000001) / 0x1000000; }
    }

    public static class Time
    {
        // The fixed length of a frame.
        public static float deltaTime { get { return 0.02f; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable and fixed at 1200 by 600 unless set, unlike Unity's read-only size of the real
        /// window.
        /// </summary>
        public static int width { get; set; } = 1200;
        public static int height { get; set; } = 600;
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.Error.WriteLine(message); }
        public static void LogError(object message) { System.Console.Error.WriteLine(message); }
    }

    public static class Application
    {
        /// <summary>
        /// Only raises the flag the host's loop and Scene.Wait check; Unity would close the player.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects = true;
    }
}
