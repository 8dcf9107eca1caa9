// Stand-in for Unity's engine (UnityEngine): value types and maths (colours, vectors, rects,
// Mathf) as the game calls them.
using System;

namespace UnityEngine {
    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);

        public static implicit operator Color(Vector4 v) {
            return new Color(v.x, v.y, v.z, v.w);
        }

    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }

    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public struct Vector4 {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Quaternion {
        /// <summary>
        /// Unity's identity is (0,0,0,1). This one is the all-zero default.
        /// </summary>
        public static Quaternion identity => default;
    }

    public struct Rect {
        public float width, height;

        /// <summary>
        /// Unity's Rect has no two-argument constructor. This stub keeps only width and height.
        /// </summary>
        public Rect(float width, float height) {
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf {
        public static int FloorToInt(float f) {
            return (int)Math.Floor(f);
        }

        public static int CeilToInt(float f) {
            return (int)Math.Ceiling(f);
        }

        public static float Ceil(float f) {
            return (float)Math.Ceiling(f);
        }
    }
}
