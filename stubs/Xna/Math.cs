// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework): the math types the game calls,
// handed on to System.Numerics where it does the work.
using System;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One, Two, Three, Four
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public static Vector2 One { get { return new Vector2(1, 1); } }

        internal N.Vector2 ToNumerics() { return new N.Vector2(X, Y); }
        internal static Vector2 From(N.Vector2 v) { return new Vector2(v.X, v.Y); }

        public static float Distance(Vector2 a, Vector2 b) { return N.Vector2.Distance(a.ToNumerics(), b.ToNumerics()); }
        public static Vector2 Normalize(Vector2 v) { return From(N.Vector2.Normalize(v.ToNumerics())); }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float amount) { return From(N.Vector2.Lerp(a.ToNumerics(), b.ToNumerics(), amount)); }
        public static Vector2 Clamp(Vector2 v, Vector2 min, Vector2 max) { return From(N.Vector2.Clamp(v.ToNumerics(), min.ToNumerics(), max.ToNumerics())); }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator *(Vector2 v, float s) { return new Vector2(v.X * s, v.Y * s); }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Forward { get { return new Vector3(0, 0, -1); } }

        internal N.Vector3 ToNumerics() { return new N.Vector3(X, Y, Z); }
        internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public void Normalize() { this = From(N.Vector3.Normalize(ToNumerics())); }
        public static float Distance(Vector3 a, Vector3 b) { return N.Vector3.Distance(a.ToNumerics(), b.ToNumerics()); }
        public static float Dot(Vector3 a, Vector3 b) { return N.Vector3.Dot(a.ToNumerics(), b.ToNumerics()); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return From(N.Vector3.Cross(a.ToNumerics(), b.ToNumerics())); }
        public static Vector3 Transform(Vector3 v, Matrix m) { return From(N.Vector3.Transform(v.ToNumerics(), m.ToNumerics())); }
        public static Vector3 TransformNormal(Vector3 v, Matrix m) { return From(N.Vector3.TransformNormal(v.ToNumerics(), m.ToNumerics())); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
    }

    /// <summary>
    /// Public fields M11..M44 as in XNA, so a data file can hold one.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        internal N.Matrix4x4 ToNumerics()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }

        internal static Matrix From(N.Matrix4x4 m)
        {
            return new Matrix
            {
                M11 = m.M11, M12 = m.M12, M13 = m.M13, M14 = m.M14,
                M21 = m.M21, M22 = m.M22, M23 = m.M23, M24 = m.M24,
                M31 = m.M31, M32 = m.M32, M33 = m.M33, M34 = m.M34,
                M41 = m.M41, M42 = m.M42, M43 = m.M43, M44 = m.M44
            };
        }

        public static Matrix Identity { get { return From(N.Matrix4x4.Identity); } }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public static Matrix CreateScale(float scale) { return From(N.Matrix4x4.CreateScale(scale)); }
        public static Matrix CreateTranslation(Vector3 position) { return From(N.Matrix4x4.CreateTranslation(position.ToNumerics())); }
        public static Matrix CreateRotationX(float radians) { return From(N.Matrix4x4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return From(N.Matrix4x4.CreateRotationY(radians)); }
        public static Matrix CreateRotationZ(float radians) { return From(N.Matrix4x4.CreateRotationZ(radians)); }
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) { return From(N.Matrix4x4.CreateFromAxisAngle(axis.ToNumerics(), angle)); }
        public static Matrix CreateWorld(Vector3 position, Vector3 forward, Vector3 up) { return From(N.Matrix4x4.CreateWorld(position.ToNumerics(), forward.ToNumerics(), up.ToNumerics())); }
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUp) { return From(N.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUp.ToNumerics())); }
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlane, float farPlane) { return From(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane)); }

        public static Matrix Invert(Matrix m)
        {
            N.Matrix4x4 result;
            N.Matrix4x4.Invert(m.ToNumerics(), out result);
            return From(result);
        }

        public static Matrix Multiply(Matrix a, Matrix b) { return a * b; }
        public static Matrix operator *(Matrix a, Matrix b) { return From(a.ToNumerics() * b.ToNumerics()); }
        public static bool operator ==(Matrix a, Matrix b) { return a.ToNumerics() == b.ToNumerics(); }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Matrix && this == (Matrix)obj; }
        public override int GetHashCode() { return ToNumerics().GetHashCode(); }
    }

    public struct Color
    {
        byte r, g, b;
        public byte A;

        public Color(int r, int g, int b)
        {
            this.r = (byte)MathHelper.Clamp(r, 0, 255);
            this.g = (byte)MathHelper.Clamp(g, 0, 255);
            this.b = (byte)MathHelper.Clamp(b, 0, 255);
            A = 255;
        }

        public Color(float r, float g, float b)
            : this((int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255))
        {
        }

        public Color(Color rgb, byte alpha)
        {
            this = rgb;
            A = alpha;
        }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }

        public static Color Lerp(Color value1, Color value2, float amount)
        {
            Color result = new Color(
                (int)MathHelper.Lerp(value1.r, value2.r, amount),
                (int)MathHelper.Lerp(value1.g, value2.g, amount),
                (int)MathHelper.Lerp(value1.b, value2.b, amount));
            result.A = (byte)MathHelper.Lerp(value1.A, value2.A, amount);
            return result;
        }
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver2 = (float)(Math.PI / 2);

        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
        public static float Min(float value1, float value2) { return Math.Min(value1, value2); }
        /// <summary>
        /// Math.Clamp throws ArgumentException when min exceeds max; XNA's Clamp does not throw and
        /// returns min in that case.
        /// </summary>
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static float ToRadians(float degrees) { return degrees * (Pi / 180f); }
        public static float ToDegrees(float radians) { return radians * (180f / Pi); }

        public static float WrapAngle(float angle)
        {
            angle = (float)Math.IEEERemainder(angle, Math.PI * 2);
            if (angle <= -Pi)
            {
                angle += Pi * 2;
            }
            else if (angle > Pi)
            {
                angle -= Pi * 2;
            }
            return angle;
        }
    }
}
