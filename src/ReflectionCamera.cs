/*
 * Camera that draws the scene mirrored in a water plane. Each Draw copies the field of view, clip
 * planes and pose of the view's perspective camera. When that camera is above the water, Draw
 * mirrors the pose across the water height. The game's DrawingReflection flag and a swapped
 * rasterizer state hold only for the duration of the draw.
 */
using DRARAVAN.Drawing;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DRARAVAN.AvatarWarfare.Environment;

namespace DRARAVAN.AvatarWarfare
{
    public class ReflectionCamera : PerspectiveCamera
    {
        // fields
        private CameraView _view;
        private WaterPlane _waterPlane;


        // constructor
        public ReflectionCamera(CameraView view, WaterPlane waterPlane)
        {
            _view = view;
            _waterPlane = waterPlane;
        }


        // methods
        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime time, FilterCallback<Entity> entityFilter)
        {
            AvatarWarfareGame.Instance.DrawingReflection = true;

            RasterizerState rs = Scene.RasterizerState;

            if (_view.Camera is PerspectiveCamera)
            {
                // get perspective camera
                PerspectiveCamera viewCamera = (PerspectiveCamera)_view.Camera;

                // copy properties off of the view camera
                FieldOfView = viewCamera.FieldOfView;
                NearPlane = viewCamera.NearPlane;
                FarPlane = viewCamera.FarPlane;
                // The inverse of the view matrix is the camera's world transform.
                LocalToParent = Matrix.Invert(viewCamera.View);

                if (viewCamera.WorldPosition.Y > _waterPlane.WorldPosition.Y)
                {
                    // A plane with normal (0,1,0) and distance -y is the horizontal plane Y = y;
                    // with water at 2, a camera at height 5 is mirrored to -1.
                    Plane plane = new Plane(0, 1, 0, -_waterPlane.WorldPosition.Y);
                    LocalToParent *= Matrix.CreateReflection(plane);
                    // Mirroring reverses triangle winding, so culling switches to clockwise faces
                    // until the saved state is put back.
                    Scene.RasterizerState = RasterizerState.CullClockwise;
                }
            }

            base.Draw(device, spriteBatch, time, entityFilter);

            Scene.RasterizerState = rs;

            AvatarWarfareGame.Instance.DrawingReflection = false;
        }
    }
}
