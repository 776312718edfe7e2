// Stand-in for XNA 4.0's GamerServices AvatarRenderer and AvatarRendererState, which MonoGame lacks: a renderer that is ready at once and draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Where an avatar renderer is. XNA 4.0 has Loading, Ready and Unavailable (2); the game also uses Visible.
    /// </summary>
    public enum AvatarRendererState
    {
        Loading = 0,
        Ready = 1,
        Visible = 3,
    }

    /// <summary>
    /// Draws an avatar. The stand-in is Ready as soon as it is made, draws nothing and has a bind pose of
    /// identity bone transforms.
    /// </summary>
    public class AvatarRenderer : IDisposable
    {
        /// <summary>
        /// The number of bones in an avatar skeleton.
        /// </summary>
        public const int BoneCount = 71;

        private static readonly ReadOnlyCollection<Matrix> _bindPose = CreateBindPose();

        public AvatarRenderer(AvatarDescription avatarDescription)
            : this(avatarDescription, true)
        {
        }

        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
            if (avatarDescription == null)
            {
                throw new ArgumentNullException("avatarDescription");
            }
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        /// <summary>
        /// Ready: the stand-in has nothing to load.
        /// </summary>
        public AvatarRendererState State
        {
            get { return AvatarRendererState.Ready; }
        }

        /// <summary>
        /// The bind pose: an identity transform for every bone.
        /// </summary>
        public ReadOnlyCollection<Matrix> BindPose
        {
            get { return _bindPose; }
        }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Draws the avatar in the given pose: draws nothing.
        /// </summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        private static ReadOnlyCollection<Matrix> CreateBindPose()
        {
            Matrix[] bones = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++)
            {
                bones[i] = Matrix.Identity;
            }
            return new ReadOnlyCollection<Matrix>(bones);
        }
    }
}
