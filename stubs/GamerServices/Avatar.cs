// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.GamerServices): avatars (descriptions, animations, renderer). Not part of the game.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female,
        Male
    }

    public class AvatarDescription
    {
        const int DescriptionSize = 1021;

        byte[] description;

        public AvatarDescription(byte[] data)
        {
            description = (byte[])data.Clone();
        }

        public static AvatarDescription CreateRandom()
        {
            return CreateRandom(Random.Shared.Next(2) == 0 ? AvatarBodyType.Female : AvatarBodyType.Male);
        }

        // Byte 0 holds the body type, the rest is random.
        public static AvatarDescription CreateRandom(AvatarBodyType bodyType)
        {
            byte[] data = new byte[DescriptionSize];
            Random.Shared.NextBytes(data);
            data[0] = (byte)bodyType;
            return new AvatarDescription(data);
        }

        public byte[] Description
        {
            get { return (byte[])description.Clone(); }
        }

        public AvatarBodyType BodyType
        {
            get { return (AvatarBodyType)description[0]; }
        }

        public bool IsValid
        {
            get { return description.Length == DescriptionSize && description[0] <= (byte)AvatarBodyType.Male; }
        }
    }

    /// <summary>
    /// Holds only some of XNA's presets; the real enum also has the male ones, among others.
    /// </summary>
    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Stand3,
        Stand4,
        Stand5,
        Stand6,
        Stand7,
        Celebrate,
        Clap,
        FemaleAngry,
        FemaleConfused,
        FemaleCry,
        FemaleIdleCheckNails,
        FemaleIdleFixShoe,
        FemaleIdleLookAround,
        FemaleIdleShiftWeight,
        FemaleLaugh
    }

    public struct AvatarExpression
    {
    }

    public class AvatarAnimation
    {
        const int BoneCount = 71;

        // Seconds per preset, in the enum's order.
        static readonly double[] lengths = { 8.0, 6.5, 7.0, 9.0, 5.5, 7.5, 6.0, 8.5, 3.0, 2.5, 4.0, 4.0, 5.0, 6.0, 6.0, 6.0, 5.0, 3.5 };

        static readonly ReadOnlyCollection<Matrix> bindPose = MakeBindPose();

        TimeSpan length;
        TimeSpan currentPosition;

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            length = TimeSpan.FromSeconds(lengths[(int)animationPreset]);
            currentPosition = TimeSpan.Zero;
        }

        public TimeSpan Length
        {
            get { return length; }
        }

        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set { currentPosition = value; }
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            // Always the same 71 identity matrices whatever CurrentPosition is, unlike XNA, where
            // they follow the playing animation.
            get { return bindPose; }
        }

        public AvatarExpression Expression
        {
            // Always an empty value; XNA's AvatarExpression holds eye, eyebrow and mouth settings
            // that change as the animation plays.
            get { return new AvatarExpression(); }
        }

        // Advances; wraps when looping, otherwise stops at Length.
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            long ticks = currentPosition.Ticks + elapsedAnimationTime.Ticks;
            if (loop)
            {
                ticks %= length.Ticks;
            }
            else if (ticks > length.Ticks)
            {
                ticks = length.Ticks;
            }
            currentPosition = TimeSpan.FromTicks(ticks);
        }

        static ReadOnlyCollection<Matrix> MakeBindPose()
        {
            Matrix[] bones = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++)
            {
                bones[i] = Matrix.Identity;
            }
            return new ReadOnlyCollection<Matrix>(bones);
        }
    }

    // Loads at once and draws nothing (the 3D world prints nothing).
    public class AvatarRenderer
    {
        /// <summary>
        /// The description is ignored.
        /// </summary>
        public AvatarRenderer(AvatarDescription avatarDescription)
        {
        }

        public bool IsLoaded
        {
            get { return true; }
        }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        public Vector3 AmbientLightColor { get; set; }

        public Vector3 LightColor { get; set; }

        public Vector3 LightDirection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }
}
