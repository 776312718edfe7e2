/*
 * Builds an attract-mode scene around a helicopter model and controls which camera shows it. The
 * constructor walks the helicopter model's bones to attach cameras, a posed pilot and a seat
 * transform. It adds look-at cameras from the environment model's bones, parents the sky to a
 * random camera and starts the blade sound in a static cue that all instances share. Each update
 * copies BoneTransform into the entity's transform. Then, once a seated avatar is visible, it pans
 * a separate start camera from the back node to the chase node over three seconds, or else it
 * cycles at random through the cameras and moves the sky to each one. CurrentCamera returns the
 * start camera until cycling begins.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

using DRARAVAN;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.Drawing.UI;

namespace DRARAVAN.AvatarWarfare.AttractMode
{
    /// <summary>
    /// The helicopter attract mode!
    /// </summary>
    public class Helicopter : Entity
    {
        /// <summary>
        /// Index into cameras of the active view once _switchViews is set; it is also the random
        /// camera the sky is first parented to.
        /// </summary>
        int _cameraIndex = 0;
        /// <summary>
        /// Holds the helicopter bone cameras in bone order, followed by the ground look-at cameras;
        /// cycling picks from all of them at random.
        /// </summary>
        List<Camera> cameras = new List<Camera>();
        /// <summary>
        /// Kept out of cameras; it starts at the back node's transform and moves toward the chase
        /// node during the intro pan.
        /// </summary>
        PerspectiveCamera _startCamera;
        /// <summary>
        /// Index in cameras of the Helo_CameraNode_Chase bone camera, where the pan ends; it stays
        /// 0 if no such bone exists.
        /// </summary>
        int _insideCameraIndex;
        /// <summary>
        /// Index in cameras of the Helo_CameraNode_Back bone camera, where the pan starts; it stays
        /// 0 if that bone is absent.
        /// </summary>
        int _startCameraIndex;
        /// <summary>
        /// Hold time for each view: 3 seconds at first, 5 seconds on the chase camera right after
        /// the pan, then 3 seconds after every switch.
        /// </summary>
        DRARAVAN.Timers.OneShotTimer _switchCameraTimer = new DRARAVAN.Timers.OneShotTimer(TimeSpan.FromSeconds(3));
        /// <summary>
        /// Sets the length of the start camera's pan; the timer's PercentComplete drives the
        /// interpolation.
        /// </summary>
        DRARAVAN.Timers.OneShotTimer _startCameraMovement = new DRARAVAN.Timers.OneShotTimer(TimeSpan.FromSeconds(3));

        SkySphere _sky;
        HelicopterModelEntity _helicopter;

        /// <summary>
        /// False while the start camera is the view; once it is true, views cycle and CurrentCamera
        /// reads from cameras.
        /// </summary>
        bool _switchViews = false;
        /// <summary>
        /// Lets the late-join check in OnUpdate seat an avatar at most once.
        /// </summary>
        bool _avatarPlaced = false;
        Random _rand = new Random();
        AvatarWarfareGame _game;
        AWAvatarLightManager _lightingManager;
        AttractPlayer seatedAvatar;
        AudioEmitter emitter;
        /// <summary>
        /// Static so that a new instance can stop the cue left playing by an earlier one before it
        /// starts its own; StopSound also stops it.
        /// </summary>
        static SoundCue3D bladesSoundCue;

        /// <summary>
        /// Copied into LocalToParent at the start of every update, so setting this field is how the
        /// helicopter gets positioned.
        /// </summary>
        public Matrix BoneTransform = Matrix.Identity;
        /// <summary>
        /// Taken from the Avatar_Helo_Seated bone and applied to any avatar placed in the seat.
        /// </summary>
        Matrix seatedAvatarLocalToParent;

        public Camera CurrentCamera
        {
            get { return (_switchViews) ? cameras[_cameraIndex] : _startCamera; }
        }
        /// <summary>
        /// This is (0, 2, 4) normalized, about (0, 0.447, 0.894); the helicopter is lit along its
        /// negation.
        /// </summary>
        public Vector3 VectorToSun = Vector3.Normalize(new Vector3(0, 2, 4));

        Vector3 ambientLight = new Vector3(.5f, .5f, .5f);
        Vector3 directionalLight = new Vector3(.85f, .85f, .85f);
        Vector3 specularLight = new Vector3(1, 1, 1);

  
        public Helicopter(Model model, Model bladesModel,Model envModel, Scene scene, SkySphere sky, AvatarWarfareGame game, AWAvatarLightManager lightingManager)
        {
            _game = game;
            // Add helicoper
            _helicopter = new HelicopterModelEntity(model, bladesModel);
            Children.Add(_helicopter);

            _startCamera = new PerspectiveCamera();
            _startCamera.NearPlane = .1f;
            // The start camera is a child of the helicopter, so its pan is expressed in the
            // helicopter's local space.
            _helicopter.Children.Add(_startCamera);

            _helicopter.SetLighting(ambientLight, -VectorToSun, directionalLight, specularLight);

            // Add chase cameras attach to the helicopter
            foreach (ModelBone bone in model.Bones)
            {
                // Bone names are matched by prefix; the Chase and Back checks sit inside this
                // branch, so those bones also become ordinary cameras in the list.
                if (bone.Name.StartsWith("Helo_CameraNode_"))
                {
                    // This is a good place to add camera !
                    PerspectiveCamera perspectiveCamera = new PerspectiveCamera();
                    perspectiveCamera.NearPlane = .1f;

                    perspectiveCamera.LocalToParent = bone.Transform;
                    _helicopter.Children.Add(perspectiveCamera);
                    cameras.Add(perspectiveCamera);

                    if (bone.Name.StartsWith("Helo_CameraNode_Chase"))
                    {
                        // Count - 1 is the index of the camera just added.
                        _insideCameraIndex = cameras.Count - 1;
                    }
                    else if (bone.Name.StartsWith("Helo_CameraNode_Back"))
                    {
                        _startCameraIndex = cameras.Count - 1;
                        _startCamera.LocalToParent = bone.Transform;   
                    }
                }
                else if (bone.Name.StartsWith("Avatar_Helo_Seated"))
                {
                    seatedAvatarLocalToParent = bone.Transform;
                }
                else if (bone.Name.StartsWith("Pilot_Helo_Seated"))
                {
                    // The pilot gets only the sit pose, without the looping fidget layer that the
                    // seated player gets.
                    AttractPlayer pilot = new AttractPlayer(1, true);
                    pilot.Animations.Play("AttractSitPose", 0, TimeSpan.Zero);
                    _helicopter.Children.Add(pilot);
                    pilot.LocalToParent = bone.Transform;
                    pilot.LocalScale = Vector3.One;
                    pilot.LightingManager = lightingManager;
                }
            }

            // Add cameras to the ground model bones
            foreach (ModelBone bone in envModel.Bones)
            {
                if (bone.Name.StartsWith("Ground_CameraNode_"))
                {
                    // Ground cameras take only the bone's translation and turn to follow the
                    // helicopter; they are added to the scene rather than the helicopter, so they
                    // stay put while it moves.
                    LookAtCamera perspectiveCamera = new LookAtCamera();
                    perspectiveCamera.LookAtEntity = _helicopter;
                    perspectiveCamera.NearPlane = .1f;

                    perspectiveCamera.LocalPosition = bone.Transform.Translation;
                    scene.Children.Add(perspectiveCamera);
                    cameras.Add(perspectiveCamera);
                }
            }

            // place sky in a camera -- any camera, I mean
            _cameraIndex = _rand.Next(cameras.Count);
            cameras[_cameraIndex].Children.Add(sky);
            _sky = sky;

            // sfx
            emitter = new AudioEmitter();
            // The emitter is offset by (0, 1, -2) from the entity's position; OnUpdate repeats
            // this every frame as the helicopter moves.
            emitter.Position = LocalPosition + new Vector3(0, 1, -2);
            if (bladesSoundCue != null && bladesSoundCue.IsPlaying)
            {
                bladesSoundCue.Stop(AudioStopOptions.Immediate);
            }
            bladesSoundCue = SoundManager.Instance.PlayInstance("helicopterblades", emitter);

            // seat player if player is in the system
            if (Screen.CurrentGamer != null)
            {
                AttractPlayer seatedAvatar = new AttractPlayer(1, Screen.CurrentGamer);
                seatedAvatar.Animations.Play("AttractSitPose", 0, TimeSpan.Zero);
                seatedAvatar.Animations.Play("AttractFidget", 1, TimeSpan.Zero);
                seatedAvatar.LightingManager = lightingManager;
                seatedAvatar.Animations[1].Looping = true;
                _helicopter.Children.Add(seatedAvatar);
                seatedAvatar.LocalToParent = seatedAvatarLocalToParent;
                seatedAvatar.LocalScale = Vector3.One;
                _avatarPlaced = true;
                _switchViews = true;
            }

            _lightingManager = lightingManager;
        }

        /// <summary>
        /// Seats a gamer who arrives after construction and leaves _switchViews false, so the intro
        /// pan runs once this avatar is visible.
        /// </summary>
        private void _addSeatedAvatar(Gamer gamer)
        {
            seatedAvatar = new AttractPlayer(1, gamer);
            seatedAvatar.LightingManager = _lightingManager;
            seatedAvatar.Animations.Play("AttractSitPose", 0, TimeSpan.Zero);
            seatedAvatar.Animations.Play("AttractFidget", 1, TimeSpan.Zero);
            seatedAvatar.Animations[1].Looping = true;
            _helicopter.Children.Add(seatedAvatar);
            seatedAvatar.LocalToParent = seatedAvatarLocalToParent;
            seatedAvatar.LocalScale = Vector3.One;
            _avatarPlaced = true;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Reapplied every frame so the entity follows BoneTransform, with scale forced back to
            // one.
            LocalToParent = BoneTransform;
            LocalScale = Vector3.One;
            emitter.Position = LocalPosition + new Vector3(0, 1, -2);
            
            // first camera
            if (_avatarPlaced && !_switchViews && seatedAvatar.AvatarState == AvatarRendererState.Visible)
            {
                // IF the first camera has started and is done, switch to another camera
                _startCameraMovement.Update(gameTime.ElapsedGameTime);
                
                // update the first camera to the chase camera
                Vector3 loc1 = cameras[_startCameraIndex].LocalPosition;
                Vector3 loc2 = cameras[_insideCameraIndex].LocalPosition;
              // This is a linear blend by PercentComplete: 1.5 seconds into the 3-second pan gives
              // 0.5, halfway between the back and chase nodes.
              _startCamera.LocalPosition = new Vector3(MathHelper.Lerp(loc1.X, loc2.X, _startCameraMovement.PercentComplete),
                                                                     MathHelper.Lerp(loc1.Y, loc2.Y, _startCameraMovement.PercentComplete),
                                                                     MathHelper.Lerp(loc1.Z, loc2.Z, _startCameraMovement.PercentComplete));

                // update the first camera to the chase camera
                Quaternion rot1 = cameras[_startCameraIndex].LocalRotation;
                Quaternion rot2 = cameras[_insideCameraIndex].LocalRotation; 
                // Component-wise lerp of the quaternions, renormalized before use.
                _startCamera.LocalRotation = Quaternion.Normalize(new Quaternion(MathHelper.Lerp(rot1.X, rot2.X, _startCameraMovement.PercentComplete),
                                                           MathHelper.Lerp(rot1.Y, rot2.Y, _startCameraMovement.PercentComplete),
                                                           MathHelper.Lerp(rot1.Z, rot2.Z, _startCameraMovement.PercentComplete),
                                                           MathHelper.Lerp(rot1.W, rot2.W, _startCameraMovement.PercentComplete)));

                // When the pan ends, the chase camera becomes the view and is held for 5 seconds
                // before the first random switch.
                if (_startCameraMovement.Expired)
                {
                    // the first camera is now done, switch to a new camera
                    _switchCameraTimer.MaxTime = TimeSpan.FromSeconds(5);
                    _switchCameraTimer.Reset();
                    _switchViews = true;
                    _cameraIndex = _insideCameraIndex;
                }
            }

            // This handles a late join; the _avatarPlaced check stops it from seating a second
            // avatar on later frames.
            if (!_avatarPlaced && Screen.CurrentGamer != null)
            {
                // if player has joined the board after the attract mode starts; 
                // then we place add avatar to the seat
                _addSeatedAvatar(Screen.CurrentGamer);
            }

            if (_switchViews)
            {
                _switchCameraTimer.Update(gameTime.ElapsedGameTime);
                if (_switchCameraTimer.Expired)
                {
                    // After the first switch, every later view is held for 3 seconds.
                    _switchCameraTimer.MaxTime = TimeSpan.FromSeconds(3);
                    _switchCameraTimer.Reset();

                    // get a new camera!
                    int newCam = _rand.Next(cameras.Count);
                    // Rerolls until a different camera from the current one is chosen, when there
                    // is another.
                    while (newCam == _cameraIndex && cameras.Count > 1)
                    {
                        newCam = _rand.Next(cameras.Count);
                    }
                    _cameraIndex = newCam;
                    // The sky is re-parented to the newly active camera so it follows that view.
                    _sky.RemoveFromParent();
                    cameras[_cameraIndex].Children.Add(_sky);
                }
            }

            base.OnUpdate(gameTime);
        }

        public void StopSound()
        {
            // Stops the shared static cue, which a later instance than this one may have started.
            bladesSoundCue.Stop(AudioStopOptions.Immediate);
        }
    }
}
