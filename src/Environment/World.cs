/*
 * Assembles the arena as an entity tree. The constructor loads the node, visual, alpha and
 * additive models and two BSP collision trees from content. It attaches the ground, the alpha
 * ground, an additively blended model and a water plane as children, and marks the world as a
 * collidee. Point lights come from node-model bones whose names carry an L_TYPE number, which
 * selects each light's colour and radii. The water plane's sun direction is taken from the node
 * model's "Sun" bone.
 */
using System;
using Microsoft.Xna.Framework;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.Collision;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Audio;

namespace DRARAVAN.AvatarWarfare.Environment
{
    public class World : Entity
    {
        public const float WATERLEVEL = -1.5f;
        public const float GroundLevel = (0.07f);

        /// <summary>
        /// In the shown code the node model is never drawn; its bones only supply light placements
        /// and the sun direction.
        /// </summary>
        public Model arenaNodes;
        public Model arenaVisual;
        public Model arenaAlpha;
        public Model arenaadd;
        public BSPTree arenaCollsion;
        public BSPTree boundaryCollision;
        private Ground groundEnt;
        private GroundAlpha groundAlpha;

        public WaterPlane _waterPlane;
        public float WaterLevel
        {
            // Valid only after the game constructor has created the water plane; the parameterless
            // constructor leaves it null. The value follows the plane if it is moved after its
            // initial WATERLEVEL height.
            get
            {
                return _waterPlane.LocalPosition.Y;
            }
        }

        /// <summary>
        /// Adds one point light per bone whose name matches findLightName. The parsed number picks
        /// a preset colour and radius pair. For example, a bone named L_TYPE9_x gives a red light
        /// with inner radius 4.5 and outer radius 9.
        /// </summary>
        private void SetupLights( Model model )
        {
            //iterate through bones and create point lights for these.
            Match m;
            int lightID = 0;
            Vector3 position, scale;
            Quaternion rotation;
            PointLight pl;
            EulerAngle rot;

            foreach (ModelBone mb in model.Bones)
            {
                m = findLightName.Match( mb.Name );

                if( m.Success == false )
                    continue;

                pl = new PointLight();
                pl.FallOff = FallOffType.Curved;

                // The \d+ group guarantees digits, but a digit run too long for Int32 makes Parse
                // throw.
                lightID = Int32.Parse( m.Groups["LightType"].Value );

                // Numbers outside 1 to 15 match no case. The light keeps its default colour and
                // radii but is still positioned and added.
                switch( lightID )
                {
                    case 1:
                        pl.LightColor = new Color( 255, 255, 255 );
                        pl.InnerRadius = 1.5f;
                        pl.OuterRadius = 5.0f;
                        break;
                    case 2:
                        pl.LightColor = new Color( 85, 83, 112 );
                        pl.InnerRadius = 3.0f;
                        pl.OuterRadius = 7.5f;
                        break;
                    case 3:
                        pl.LightColor = new Color( 255, 255, 255 );
                        pl.InnerRadius = 1.5f;
                        pl.OuterRadius = 3.0f;
                        break;
                    case 4:
                        pl.LightColor = new Color( 112, 255, 119 );
                        pl.InnerRadius = 3.0f;
                        pl.OuterRadius = 5.0f;
                        break;
                    case 5:
                        pl.LightColor = new Color( 96, 128, 109 );
                        pl.InnerRadius = 3.0f;
                        pl.OuterRadius = 4.5f;
                        break;
                    case 6:
                        pl.LightColor = new Color( 0, 164, 46 );
                        pl.InnerRadius = 2.0f;
                        pl.OuterRadius = 3.5f;
                        break;
                    case 7:
                        pl.LightColor = new Color( 170, 40, 0 );
                        pl.InnerRadius = 2.0f;
                        pl.OuterRadius = 3.5f;
                        break;
                    case 8:
                        pl.LightColor = new Color( 191, 255, 218 );
                        pl.InnerRadius = 1.5f;
                        pl.OuterRadius = 3.5f;
                        break;
                    case 9:
                        pl.LightColor = new Color( 230, 0, 0 );
                        pl.InnerRadius = 4.5f;
                        pl.OuterRadius = 9.0f;
                        break;
                    case 10:
                        pl.LightColor = new Color( 0, 47, 100 );
                        pl.InnerRadius = 1.5f;
                        pl.OuterRadius = 5f;
                        break;
                    case 11:
                        pl.LightColor = new Color( 0, 94, 200 );
                        pl.InnerRadius = 2.5f;
                        pl.OuterRadius = 3.75f;
                        break;
                    case 12:
                        pl.LightColor = new Color( 118, 115, 59 );
                        pl.InnerRadius = 2.5f;
                        pl.OuterRadius = 5.5f;
                        break;
                    case 13:
                        pl.LightColor = new Color( 220, 207, 0 );
                        pl.InnerRadius = 2.5f;
                        pl.OuterRadius = 5.0f;
                        break;
                    case 14:
                        pl.LightColor = new Color( 110, 104, 0 );
                        pl.InnerRadius = 1f;
                        pl.OuterRadius = 2.0f;
                        break;
                    case 15:
                        pl.LightColor = new Color( 34, 8, 0 );
                        pl.InnerRadius = 10.0f;
                        pl.OuterRadius = 11.0f;
                        break;

                }
                // Uses the bone's transform relative to its parent, not an absolute transform. The
                // scale is discarded.
                mb.Transform.Decompose( out scale, out rotation, out position);
                rot = new EulerAngle( rotation );

                // Pitch and roll are dropped, and the rotation is rebuilt as a turn about
                // Vector3.Down by the bone's yaw.
                rotation = Quaternion.CreateFromAxisAngle(Vector3.Down, rot.Yaw.Radians);

                pl.LocalPosition = position;
                pl.LocalRotation = rotation;
                this.Children.Add(pl);

            }
            
        }

        /// <summary>
        /// Matches L_TYPE, then digits, then an underscore anywhere in a bone name. For example,
        /// L_TYPE12_lamp yields 12. The regex is static and compiled, so it is reused across calls.
        /// </summary>
        public static Regex findLightName = new Regex("L_TYPE(?<LightType>\\d+)_", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Accepts every location; it does not consult either collision tree.
        /// </summary>
        public bool ValidSpawnPoint( Vector3 location )
        {
            return true;
        }

        public World()
        {
        }

        public override void Draw(GraphicsDevice device, GameTime gameTime, Matrix view, Matrix projection)
        {
            base.Draw(device, gameTime, view, projection);
        }

        /// <summary>
        /// The content loads must come first, because GroundAlpha, the additive ModelEntity and
        /// SetupLights all take the loaded models.
        /// </summary>
        public World( AvatarWarfareGame game )
        {
            arenaNodes = game.Content.Load<Model>("Environment\\BaseNodes");
            arenaVisual = game.Content.Load<Model>("Environment\\BaseVisual");
            arenaAlpha = game.Content.Load<Model>("Environment\\BaseAlpha");
            arenaadd = game.Content.Load<Model>("Environment\\BaseAdditive");
            arenaCollsion = game.Content.Load<BSPTree>("Environment\\BaseCol");
            boundaryCollision = game.Content.Load<BSPTree>("Environment\\Boundary");

            groundEnt = new Ground( this );
            groundAlpha = new GroundAlpha(arenaAlpha);
            ModelEntity add = new ModelEntity( arenaadd );

            groundEnt.DrawPriority = (int)DrawPriorities.Environment;
            groundAlpha.DrawPriority = (int)DrawPriorities.EnvironmentAlpha;
            this.Children.Add( groundEnt );
            this.Children.Add( groundAlpha );
            add.BlendState = BlendState.Additive;
            // The additive layer tests depth without writing it, so its glow is hidden behind
            // nearer geometry but never hides what is drawn after it.
            add.DepthStencilState = DepthStencilState.DepthRead;
            this.Children.Add( add );
            this.Collidee = true;

            SetupLights( arenaNodes );
            _waterPlane = new WaterPlane(game);
            this.Children.Add(_waterPlane);
            _waterPlane.LocalPosition = new Vector3(0, WATERLEVEL, 0);
            // Indexing by "Sun" throws if the node model has no bone of that name. TransformNormal
            // applies only the bone's rotation and scale to Forward, and the result is
            // renormalised to remove scale.
            _waterPlane.VectorToSun = Vector3.Normalize(Vector3.TransformNormal(Vector3.Forward, arenaNodes.Bones["Sun"].Transform));
        }

    }

}
