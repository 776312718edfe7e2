// Stand-in for the absent DRARAVAN engine's FPSRig: a first-person body (yaw) with an eye camera (pitch and recoil) driven by a controller mapping.
using System;
using Microsoft.Xna.Framework;
using DRARAVAN.Drawing;

namespace DRARAVAN.Input
{
    /// <summary>
    /// A first-person character. The look input turns the rig about the vertical axis and tilts
    /// FPSCamera (at eye height) up and down; the movement input sets the velocity of the rig's
    /// BasicPhysics (assigned by the subclass to Physics); A jumps while CanJump.
    /// </summary>
    public class FPSRig : Entity
    {
        private const float EyeHeight = 1.6f;
        // Turn and tilt speeds at full stick, in radians per second.
        private const float TurnRate = MathHelper.Pi;
        private const float PitchRate = MathHelper.Pi * 0.75f;
        private static readonly float MaxPitch = MathHelper.ToRadians(85f);
        private const float JumpSpeed = 5f;

        private readonly PerspectiveCamera _fpsCamera;
        private float _pitch;
        private Quaternion _recoilRotation = Quaternion.Identity;

        /// <summary>
        /// The normal of the ground under the rig.
        /// </summary>
        public Vector3 GroundNormal = Vector3.Up;

        public FPSRig()
        {
            ControlSensitivity = 1f;
            Speed = 5f;

            _fpsCamera = new PerspectiveCamera();
            _fpsCamera.LocalPosition = new Vector3(0f, EyeHeight, 0f);
            Children.Add(_fpsCamera);
        }

        /// <summary>
        /// The eye camera.
        /// </summary>
        public PerspectiveCamera FPSCamera
        {
            get { return _fpsCamera; }
        }

        /// <summary>
        /// The rig's physics (the BasicPhysics assigned to Physics).
        /// </summary>
        public BasicPhysics PlayerPhysics
        {
            get { return Physics as BasicPhysics; }
        }

        /// <summary>
        /// Whether the rig stands on something.
        /// </summary>
        public bool InContact { get; set; }

        /// <summary>
        /// Scales the look input (1 = full speed).
        /// </summary>
        public float ControlSensitivity { get; set; }

        /// <summary>
        /// Walking speed at full stick, in units per second.
        /// </summary>
        public float Speed { get; set; }

        /// <summary>
        /// The up/down angle of the view (positive looks up), within ±85°.
        /// </summary>
        public Angle TorsoPitch
        {
            get { return Angle.FromRadians(_pitch); }
        }

        /// <summary>
        /// Extra rotation of the view (gun kick), applied in the camera's frame after the pitch.
        /// </summary>
        public Quaternion RecoilRotation
        {
            get { return _recoilRotation; }
            set
            {
                _recoilRotation = value;
                UpdateCamera();
            }
        }

        protected virtual bool CanJump
        {
            get { return InContact; }
        }

        /// <summary>
        /// Turns and tilts by the look input, sets the velocity from the movement input
        /// (UpdateVelocity) and jumps when A is pressed and CanJump.
        /// </summary>
        public virtual void ProcessInput(FPSControllerMapping mapping, GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector2 look = mapping.Aiming;

            float yaw = -look.X * TurnRate * ControlSensitivity * seconds;
            if (yaw != 0f)
            {
                LocalRotation = Quaternion.Normalize(Quaternion.CreateFromAxisAngle(Vector3.Up, yaw) * LocalRotation);
            }

            _pitch = MathHelper.Clamp(_pitch + look.Y * PitchRate * ControlSensitivity * seconds, -MaxPitch, MaxPitch);
            UpdateCamera();

            UpdateVelocity(mapping, gameTime);

            GameController controller = mapping.Controller;
            if (controller != null && controller.PressedButtons.A && CanJump && PlayerPhysics != null)
            {
                Vector3 velocity = PlayerPhysics.WorldVelocity;
                velocity.Y = JumpSpeed;
                PlayerPhysics.WorldVelocity = velocity;
                InContact = false;
            }
        }

        /// <summary>
        /// Sets the velocity along the rig's axes from the movement input while on the ground
        /// (X strafes, Y walks forward), keeping the vertical speed.
        /// </summary>
        protected virtual void UpdateVelocity(FPSControllerMapping mapping, GameTime gameTime)
        {
            if (PlayerPhysics == null || !InContact)
            {
                return;
            }
            Vector2 move = mapping.Movement;
            Vector3 velocity = PlayerPhysics.LocalVelocity;
            PlayerPhysics.LocalVelocity = new Vector3(move.X * Speed, velocity.Y, -move.Y * Speed);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            UpdateCamera();
            base.OnUpdate(gameTime);
        }

        private void UpdateCamera()
        {
            _fpsCamera.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Right, _pitch) * _recoilRotation;
        }
    }
}
