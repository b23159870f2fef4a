// Stand-in for Unity's value types and helpers: vectors, rectangles, colours, Mathf, Random and
// JsonUtility (public fields only, as Unity's).
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Plain value types and static helpers that only hold and combine numbers; Rect counts its
    /// left and bottom edges as inside and its right and top edges as outside.
    /// </summary>
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public override string ToString() { return string.Format("({0:F2}, {1:F2})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        /// <summary>The point t of the way from a to b, t clamped to [0, 1].</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Quaternion here has no components, so identity is an empty value, while Unity's identity
        /// is the rotation (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Rect : IEquatable<Rect>
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public Vector2 position { get { return new Vector2(x, y); } }
        public Vector2 size { get { return new Vector2(width, height); } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }

        public bool Contains(Vector2 p) { return p.x >= x && p.x < xMax && p.y >= y && p.y < yMax; }
        public bool Overlaps(Rect o) { return o.xMax > x && o.x < xMax && o.yMax > y && o.y < yMax; }

        public bool Equals(Rect o) { return x == o.x && y == o.y && width == o.width && height == o.height; }
        public override bool Equals(object o) { return o is Rect r && Equals(r); }
        public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so this stub never returns max, while Unity's float Range can
        /// return max; with min 2 and max 4 a draw of 0.5 gives 3.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public;

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj.GetType().GetFields(Fields).ToDictionary(f => f.Name, f => f.GetValue(obj)));
        }

        /// <summary>Fills the public fields found in the JSON; no constructor is run.</summary>
        public static T FromJson<T>(string json)
        {
            object obj = RuntimeHelpers.GetUninitializedObject(typeof(T));
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                foreach (FieldInfo field in typeof(T).GetFields(Fields))
                {
                    if (document.RootElement.TryGetProperty(field.Name, out JsonElement value))
                    {
                        field.SetValue(obj, value.Deserialize(field.FieldType));
                    }
                }
            }
            return (T)obj;
        }
    }
}
