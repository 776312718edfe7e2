using System;

namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Drawing priorities.  The higher the number, the later in the draw
    /// cycle that the object is drawn.
    /// </summary>
    public enum DrawPriorities
    {
        Sky = -10,
        Player = -4,
        Environment = -3,
        EnvironmentAlpha = -2,
        Shadows = -1,
        CoreDistortion = 2,
        CoreCenter = 3,
        Tracers = 4,
        /// <summary>
        /// Water draws after tracers and core, before effects.
        /// </summary>
        Water = 5,
        Effects = 6,
        Shield = 7,
    }
}
