// Stand-in for the Unity engine's value types that the scripts use: Vector3, Quaternion and Color.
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

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static readonly Quaternion identity = new Quaternion { w = 1 };

        // Turns +z onto forward with +y up; identity for a zero vector.
        public static Quaternion LookRotation(Vector3 forward)
        {
            if (forward.x == 0 && forward.y == 0 && forward.z == 0)
                return identity;
            System.Numerics.Matrix4x4 turn = System.Numerics.Matrix4x4.CreateWorld(default, new System.Numerics.Vector3(-forward.x, -forward.y, -forward.z), System.Numerics.Vector3.UnitY);
            System.Numerics.Quaternion q = System.Numerics.Quaternion.CreateFromRotationMatrix(turn);
            return new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public static readonly Color red = new Color(1, 0, 0), yellow = new Color(1, 1, 0), green = new Color(0, 1, 0);

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1;
        }

        /// <summary>
        /// Unity prints a Color as RGBA with all four channels at fixed decimals; this stub prints
        /// RGB with only r, g and b in default float format.
        /// </summary>
        public override string ToString() => $"RGB({r}, {g}, {b})";
    }
}
