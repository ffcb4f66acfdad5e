/*
 * Checks AvatarBlendedAnimation using custom clips that each hold bone 0 at one transform for the
 * clip's whole length. Clip wraps a CustomAvatarAnimationPlayer in an AvatarAnim with a blend time
 * and a loop flag. The tests Play clips into one blended animation, advance it with Update, and
 * read BoneTransforms[0] or HasFinished. The first test follows a half-way blend, the blend's end
 * and a cut with no blend time; the second compares a one-shot clip with a looping one.
 */
using System;
using System.Collections.Generic;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework;
using Xunit;

namespace TalbeNor.Tests
{
    public class AnimationTests
    {
        /// <summary>
        /// A custom clip that holds bone 0 at one transform from its start.
        /// </summary>
        static AvatarAnim Clip(Matrix bone0, float fBlendTime, bool bLoop, double fLength = 1.0)
        {
            // The single keyframe sits at time zero, so bone 0 keeps this transform for the whole
            // clip; no other bone gets a key.
            Keyframe keyframe = new Keyframe();
            keyframe.Bone = 0;
            keyframe.Time = TimeSpan.Zero;
            keyframe.Transform = bone0;
            AvatarAnim anim = new AvatarAnim();
            anim.Init("Clip", new CustomAvatarAnimationPlayer("Clip", TimeSpan.FromSeconds(fLength), new List<Keyframe> { keyframe }), fBlendTime, bLoop);
            return anim;
        }

        [Fact]
        public void PlayBlendsFromThePreviousClipOverTheNewClipsBlendTime()
        {
            // A 90° turn about Y followed by a move of 10 along X, so that rotation and
            // translation can be checked at the half-way point.
            Matrix turned = Matrix.CreateRotationY(MathHelper.ToRadians(90)) * Matrix.CreateTranslation(new Vector3(10, 0, 0));
            AvatarAnim stand = Clip(Matrix.Identity, 0.1f, true);
            AvatarBlendedAnimation blended = new AvatarBlendedAnimation(stand);
            blended.Play(stand);

            blended.Play(Clip(turned, 1.0f, true));
            blended.Update(TimeSpan.FromSeconds(0.5));
            // Half of the new clip's 1.0 s blend time has passed (0.5 s), so the rotation is half
            // of 90° and the translation half of 10. The blend uses the incoming clip's time, not
            // the 0.1 s of the stand clip.
            LevelFixture.Near(Matrix.CreateRotationY(MathHelper.ToRadians(45)) * Matrix.CreateTranslation(new Vector3(5, 0, 0)), blended.BoneTransforms[0]);

            // This brings the total to 1.5 s, which is past the 1.0 s blend, so bone 0 must equal
            // turned exactly.
            blended.Update(TimeSpan.FromSeconds(1.0));
            LevelFixture.Near(turned, blended.BoneTransforms[0]);

            // A clip with no blend time cuts in at once.
            Matrix raised = Matrix.CreateTranslation(new Vector3(0, 3, 0));
            // There is no Update between Play and the check, so a zero blend time must apply the
            // new pose during Play itself.
            blended.Play(Clip(raised, 0.0f, false));
            LevelFixture.Near(raised, blended.BoneTransforms[0]);
        }

        [Fact]
        public void OnlyOneShotClipsFinish()
        {
            // A 0.5 s one-shot clip: 0.4 s is still inside it, and 0.4 + 0.2 = 0.6 s is past its
            // end.
            AvatarAnim once = Clip(Matrix.Identity, 0.0f, false, 0.5);
            AvatarBlendedAnimation blended = new AvatarBlendedAnimation(once);
            blended.Play(once);
            blended.Update(TimeSpan.FromSeconds(0.4));
            Assert.False(blended.HasFinished());
            blended.Update(TimeSpan.FromSeconds(0.2));
            Assert.True(blended.HasFinished());

            AvatarAnim looped = Clip(Matrix.Identity, 0.0f, true, 0.5);
            blended.Play(looped);
            blended.Update(TimeSpan.FromSeconds(0.6));
            Assert.False(blended.HasFinished());
            // A looping clip never reports finished, either after 0.6 s or with its position set
            // to exactly its 0.5 s length.
            looped.SetCurrentPosition(TimeSpan.FromSeconds(0.5));
            Assert.False(blended.HasFinished());
        }
    }
}
