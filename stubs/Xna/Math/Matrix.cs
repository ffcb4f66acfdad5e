// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework): math types. Not part of the game.
using System.Xml.Serialization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    // Row vectors, right-handed, translation in M41..M43: the same layout as System.Numerics.Matrix4x4.
    public struct Matrix
    {
        /// <summary>
        /// No ToString is declared, so a Matrix prints as its type name, unlike XNA, which lists
        /// its values.
        /// </summary>
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static readonly Matrix Identity = new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

        public Matrix(float m11, float m12, float m13, float m14,
                      float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34,
                      float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        private Matrix(N.Matrix4x4 m)
            : this(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                   m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44)
        {
        }

        private N.Matrix4x4 ToNumerics()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24,
                                   M31, M32, M33, M34, M41, M42, M43, M44);
        }

        [XmlIgnore]
        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            N.Vector3 s, t;
            N.Quaternion r;
            bool ok = N.Matrix4x4.Decompose(ToNumerics(), out s, out r, out t);
            scale = new Vector3(s);
            rotation = new Quaternion(r);
            translation = new Vector3(t);
            return ok;
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return new Matrix(N.Matrix4x4.CreateTranslation(position.ToNumerics()));
        }

        public static Matrix CreateScale(float scale)
        {
            return new Matrix(N.Matrix4x4.CreateScale(scale));
        }

        public static Matrix CreateScale(Vector3 scales)
        {
            return new Matrix(N.Matrix4x4.CreateScale(scales.ToNumerics()));
        }

        public static Matrix CreateRotationX(float radians)
        {
            return new Matrix(N.Matrix4x4.CreateRotationX(radians));
        }

        public static Matrix CreateRotationY(float radians)
        {
            return new Matrix(N.Matrix4x4.CreateRotationY(radians));
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return new Matrix(N.Matrix4x4.CreateRotationZ(radians));
        }

        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return new Matrix(N.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        }

        public static Matrix CreateFromQuaternion(Quaternion quaternion)
        {
            return new Matrix(N.Matrix4x4.CreateFromQuaternion(quaternion.ToNumerics()));
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return new Matrix(N.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUpVector.ToNumerics()));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return new Matrix(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(a.ToNumerics() * b.ToNumerics());
        }
    }
}
