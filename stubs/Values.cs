// Stand-in for Unity's UnityEngine value types and static services: vectors, rotations kept as Euler angles, time, prefs in a file, physics settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Compares exactly, component by component. Unity's == instead treats vectors within a
        /// tiny distance of each other as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);
        public override bool Equals(object other) => other is Vector3 v && v.x == x && v.y == y && v.z == z;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    }

    /// <summary>Kept as Euler angles in degrees, each within [0, 360).</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        const double Degree = Math.PI / 180;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };

        /// <summary>Yaw and pitch of the direction.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 d = forward.normalized;
            return Euler((float)(-Math.Asin(d.y) / Degree), (float)(Math.Atan2(d.x, d.z) / Degree), 0f);
        }

        /// <summary>Turns each angle the short way.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            Vector3 from = a.eulerAngles, to = b.eulerAngles;
            // Turns each Euler angle on its own, the short way: 350 to 10 at t 0.5 gives 350 + 20
            // × 0.5 = 360, wrapped to 0. Unity's Lerp blends the quaternion itself.
            return Euler(Turn(from.x, to.x, t), Turn(from.y, to.y, t), Turn(from.z, to.z, t));
        }

        static float Turn(float from, float to, float t) => from + (Wrap(to - from + 180f) - 180f) * t;

        internal Vector3 forward => new Vector3((float)(Math.Sin(eulerAngles.y * Degree) * Math.Cos(eulerAngles.x * Degree)), (float)-Math.Sin(eulerAngles.x * Degree), (float)(Math.Cos(eulerAngles.y * Degree) * Math.Cos(eulerAngles.x * Degree)));
        static float Wrap(float angle) => (angle % 360f + 360f) % 360f;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f);
        public static Color operator *(Color c, float f) => new Color(c.r * f, c.g * f, c.b * f, c.a * f);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.now;
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine("warning: " + message);
    }

    /// <summary>Ints kept in a file in the working folder, so a second start resumes.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Each SetInt rewrites the whole file at once. Unity keeps prefs in memory and writes
            // them on quit or on Save.
            File.WriteAllLines(FileName, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(FileName);
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    public static class Physics
    {
        /// <summary>
        /// The ignore argument is not read, so a call with false still adds the pair. Unity would
        /// let the two layers collide again.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) => Engine.ignoredLayers.Add(Pair(layer1, layer2));

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => Engine.ignoredLayers.Contains(Pair(layer1, layer2));
        static (int, int) Pair(int a, int b) => (Math.Min(a, b), Math.Max(a, b));
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.resources.TryGetValue(path, out Object o) ? o as T : null;
    }

    public static class Shader
    {
        static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public static void SetGlobalFloat(string name, float value) => floats[name] = value;
        public static float GetGlobalFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Draws nothing. Unity draws the sphere in the editor's scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
