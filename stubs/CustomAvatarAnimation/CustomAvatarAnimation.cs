// Replacement for the outside CustomAvatarAnimation code (clip data and player). Not part of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// One avatar clip, read from XML by ContentManager. Times are written as seconds and the
    /// transform as its 16 values, row by row.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public string Name;

        [XmlIgnore]
        public TimeSpan Length;

        [XmlElement("Length")]
        public double LengthSeconds
        {
            get { return Length.TotalSeconds; }
            set { Length = TimeSpan.FromSeconds(value); }
        }

        public List<Keyframe> Keyframes = new List<Keyframe>();
    }

    public class Keyframe
    {
        public int Bone;

        [XmlIgnore]
        public TimeSpan Time;

        [XmlElement("Time")]
        public double TimeSeconds
        {
            get { return Time.TotalSeconds; }
            set { Time = TimeSpan.FromSeconds(value); }
        }

        [XmlIgnore]
        public Matrix Transform = Matrix.Identity;

        [XmlElement("Transform")]
        public string TransformValues
        {
            get
            {
                Matrix m = Transform;
                float[] values = { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                                   m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 };
                return string.Join(" ", values.Select(v => v.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
            }
            set
            {
                float[] v = value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                                 .Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Transform = new Matrix(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7],
                                       v[8], v[9], v[10], v[11], v[12], v[13], v[14], v[15]);
            }
        }
    }

    /// <summary>
    /// Plays a clip: each keyframe up to the current position sets its bone's matrix, in time
    /// order; bones with no keyframe yet stay identity.
    /// </summary>
    public class CustomAvatarAnimationPlayer
    {
        const int BoneCount = 71;

        readonly string m_Name;
        readonly TimeSpan m_Length;
        readonly Keyframe[] m_Keyframes;
        readonly Matrix[] m_BoneTransforms = new Matrix[BoneCount];
        TimeSpan m_Position;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, IList<Keyframe> keyframes)
        {
            m_Name = name;
            m_Length = length;
            // OrderBy is stable: keyframes at the same time keep their file order.
            m_Keyframes = keyframes.OrderBy(k => k.Time).ToArray();
            CurrentPosition = TimeSpan.Zero;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public TimeSpan Length
        {
            get { return m_Length; }
        }

        public IList<Matrix> BoneTransforms
        {
            get { return m_BoneTransforms; }
        }

        public TimeSpan CurrentPosition
        {
            get { return m_Position; }
            set
            {
                m_Position = value;
                for (int i = 0; i < BoneCount; i++)
                {
                    m_BoneTransforms[i] = Matrix.Identity;
                }
                foreach (Keyframe keyframe in m_Keyframes)
                {
                    if (keyframe.Time > m_Position)
                        break;
                    m_BoneTransforms[keyframe.Bone] = keyframe.Transform;
                }
            }
        }

        public void Update(TimeSpan elapsed, bool loop)
        {
            TimeSpan position = m_Position + elapsed;
            if (loop)
            {
                if (m_Length > TimeSpan.Zero)
                    position = TimeSpan.FromTicks(position.Ticks % m_Length.Ticks);
                else
                    position = TimeSpan.Zero;
            }
            else if (position > m_Length)
            {
                position = m_Length;
            }
            CurrentPosition = position;
        }
    }
}
