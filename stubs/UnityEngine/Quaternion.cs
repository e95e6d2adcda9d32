// Stand-in for Unity's Quaternion: rotations (degrees in the API; Euler applies Z, then X, then Y).
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        // Rotation by z degrees about Z, then x about X, then y about Y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        // The angles (each in 0..360) that Euler turns back into this rotation.
        public Vector3 eulerAngles
        {
            get
            {
                double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
                if (n < 1e-20) return Vector3.zero;
                double s = 2.0 / n;
                double m00 = 1 - s * ((double)y * y + (double)z * z), m02 = s * ((double)x * z + (double)w * y);
                double m10 = s * ((double)x * y + (double)w * z), m11 = 1 - s * ((double)x * x + (double)z * z);
                double m12 = s * ((double)y * z - (double)w * x);
                double m20 = s * ((double)x * z - (double)w * y), m22 = 1 - s * ((double)x * x + (double)y * y);
                // Rotation matrix of Ry*Rx*Rz: m12 = -sin(ex), m02 = sin(ey)cos(ex), m22 = cos(ey)cos(ex),
                // m10 = cos(ex)sin(ez), m11 = cos(ex)cos(ez).
                double cosX = Math.Sqrt(m10 * m10 + m11 * m11);
                double ex = Math.Atan2(-m12, cosX);
                double ey, ez;
                if (cosX > 1e-6)
                {
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    // Looking straight up or down: only Y and Z together are defined; put it all in Y.
                    ey = Math.Atan2(-m20, m00);
                    ez = 0.0;
                }
                return new Vector3(Degrees360(ex), Degrees360(ey), Degrees360(ez));
            }
        }

        // Rotation by angle degrees about axis (identity for a zero axis).
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            return Axis(axis.x, axis.y, axis.z, angle);
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        // Rotation that points +Z along forward and +Y as near upwards as possible; identity for zero forward.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f == Vector3.zero) return identity;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.magnitude < 1e-5f) return FromForward(f);
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromAxes(r, u, f);
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float n = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
            if (n <= 0f) return identity;
            return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
        }

        static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        // Angle in degrees between two rotations.
        public static float Angle(Quaternion a, Quaternion b)
        {
            Quaternion d = Inverse(a) * b;
            double sin = Math.Sqrt((double)d.x * d.x + (double)d.y * d.y + (double)d.z * d.z);
            return (float)(2.0 * Math.Atan2(sin, Math.Abs((double)d.w)) * (180.0 / Math.PI));
        }

        // lhs * rhs applies rhs first, then lhs.
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        // Rotates point by rotation.
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = 2f * Vector3.Cross(q, point);
            return point + rotation.w * t + Vector3.Cross(q, t);
        }

        // Equal when the dot product is close to 1.
        public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 1f - 1e-6f; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public override bool Equals(object other)
        {
            return other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        }

        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            double len = Math.Sqrt((double)ax * ax + (double)ay * ay + (double)az * az);
            if (len < 1e-10) return identity;
            double half = degrees * (Math.PI / 360.0);
            double s = Math.Sin(half) / len;
            return new Quaternion((float)(ax * s), (float)(ay * s), (float)(az * s), (float)Math.Cos(half));
        }

        // Shortest turn from +Z to the unit vector f (used when upwards gives no direction).
        static Quaternion FromForward(Vector3 f)
        {
            Vector3 axis = Vector3.Cross(Vector3.forward, f);
            if (axis.magnitude < 1e-6f) return f.z > 0f ? identity : new Quaternion(0f, 1f, 0f, 0f);
            float angle = (float)(Math.Acos(Math.Max(-1.0, Math.Min(1.0, (double)f.z))) * (180.0 / Math.PI));
            return AngleAxis(angle, axis);
        }

        // Rotation whose matrix has the orthonormal columns r, u, f.
        static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
        {
            double m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
            double trace = m00 + m11 + m22, s, qx, qy, qz, qw;
            if (trace > 0)
            {
                s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s; qx = 0.25 * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25 * s; qz = (m12 + m21) / s;
            }
            else
            {
                s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25 * s;
            }
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
        }

        static float Degrees360(double radians)
        {
            float d = (float)(radians * (180.0 / Math.PI)) % 360f;
            if (d < 0f) d += 360f;
            if (d >= 360f) d -= 360f;
            if (d == 0f) d = 0f; // no -0
            return d;
        }
    }
}
