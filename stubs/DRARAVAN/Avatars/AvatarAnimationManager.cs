// Stand-in for the absent DRARAVAN engine's AvatarAnimationManager: the registry of named avatar clips with their looping flag.
using System;
using System.Collections.Generic;
using DRARAVAN.Drawing.Animation;
using Microsoft.Xna.Framework.GamerServices;

namespace DRARAVAN.Avatars
{
    /// <summary>
    /// Keeps the avatar animations by name; LayeredAnimationPlayer.Play looks them up here.
    /// Registering a name again replaces it. The clips carry no bone tracks, so the bones a clip
    /// is registered for are not kept.
    /// </summary>
    public class AvatarAnimationManager
    {
        /// <summary>
        /// A registered clip with how it plays.
        /// </summary>
        internal class RegisteredAnimation
        {
            public AnimationClip Clip;
            public bool Looping;
        }

        private static readonly AvatarAnimationManager _instance = new AvatarAnimationManager();

        private readonly Dictionary<string, RegisteredAnimation> _animations = new Dictionary<string, RegisteredAnimation>();

        private AvatarAnimationManager()
        {
        }

        /// <summary>Gets the one registry.</summary>
        public static AvatarAnimationManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Registers a clip that drives the whole body.
        /// </summary>
        public void RegisterAnimation(string name, AnimationClip clip, bool looping)
        {
            RegisterAnimation(name, clip, looping, null, null);
        }

        /// <summary>
        /// Registers a clip that drives the subtrees under the given bones.
        /// </summary>
        public void RegisterAnimation(string name, AnimationClip clip, bool looping, AvatarBone[] bones)
        {
            RegisterAnimation(name, clip, looping, bones, null);
        }

        /// <summary>
        /// Registers a clip that drives the subtrees under the given bones, except those under
        /// the excluded bones.
        /// </summary>
        public void RegisterAnimation(string name, AnimationClip clip, bool looping, AvatarBone[] bones, AvatarBone[] excludedBones)
        {
            RegisteredAnimation animation = new RegisteredAnimation();
            animation.Clip = clip;
            animation.Looping = looping;

            // Registration runs on the loading thread while the main loop may be playing clips.
            lock (_animations)
            {
                _animations[name] = animation;
            }
        }

        /// <summary>
        /// The animation registered under the name; throws when there is none.
        /// </summary>
        internal RegisteredAnimation GetAnimation(string name)
        {
            lock (_animations)
            {
                RegisteredAnimation animation;
                if (!_animations.TryGetValue(name, out animation))
                {
                    throw new ArgumentException("No avatar animation is registered as \"" + name + "\".", "name");
                }
                return animation;
            }
        }
    }
}
