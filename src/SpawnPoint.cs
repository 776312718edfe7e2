using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Where a player may appear: the position and rotation of one of the arena's spawn bones.
    /// </summary>
    public class SpawnPoint
    {
        public Vector3 Position;
        public Quaternion Rotation;

        public SpawnPoint(Matrix boneTransform)
        {
            Vector3 scale;
            boneTransform.Decompose(out scale, out Rotation, out Position);
        }
    }
}
