// Stand-in for the absent DRARAVAN engine's DirectionalLight (declared in DRARAVAN itself, since MonoGame has a type of that name): a light shining along its entity's forward axis.
using DRARAVAN.Drawing.Lights;

namespace DRARAVAN
{
    /// <summary>
    /// A light from far away (the sun), shining along the -Z axis of its world transform.
    /// </summary>
    public class DirectionalLight : Light
    {
    }
}
