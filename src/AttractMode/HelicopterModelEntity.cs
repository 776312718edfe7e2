/*
 * Sets up a helicopter model turned 180 degrees about Y, with per-pixel lighting and alpha
 * blending. A separate blade model is added as a child entity with the same lighting and draw
 * priority. Its DrawMesh override draws each effect pass by hand. Passes named GlassPass1 and
 * GlassPass2 switch to read-only depth with non-premultiplied or additive blending, and the
 * entity's own states are restored after every pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing;
using DRARAVAN.AvatarWarfare.Achievements;

namespace DRARAVAN.AvatarWarfare.AttractMode
{
	public class HelicopterModelEntity : ModelEntity
	{
		private ModelEntity _blades;

		public HelicopterModelEntity( Model model, Model blades ) : base( model )
		{
			LocalRotation = Quaternion.CreateFromAxisAngle( Vector3.UnitY, Angle.FromDegrees( 180 ).Radians );

			EnableDefaultLighting();
			EnablePerPixelLighting();
			AlphaSort = true;
			BlendState = BlendState.AlphaBlend;

			_blades = new ModelEntity( blades );
			_blades.EnableDefaultLighting();
			_blades.EnablePerPixelLighting();
			// Unlike the body, the blades get no BlendState assignment here.
			_blades.AlphaSort = true;

			DrawPriority = 7;
			_blades.DrawPriority = 7;

			Children.Add( _blades );
		}

		protected override void DrawMesh( GraphicsDevice device, ModelMesh mesh )
		{
			foreach ( ModelMeshPart meshPart in mesh.MeshParts )
			{
				Effect effect = meshPart.Effect;

				device.SetVertexBuffer( meshPart.VertexBuffer );
				device.Indices = meshPart.IndexBuffer;

				foreach ( EffectPass pass in effect.CurrentTechnique.Passes )
				{
					if ( pass.Name == "GlassPass1" )
					{
						// DepthRead tests depth without writing it, so glass does not block
						// geometry drawn behind it later.
						device.DepthStencilState = DepthStencilState.DepthRead;
						device.BlendState = BlendState.NonPremultiplied;
					}
					else if ( pass.Name == "GlassPass2" )
					{
						device.DepthStencilState = DepthStencilState.DepthRead;
						// The second glass pass adds its colour onto what the first pass blended.
						device.BlendState = BlendState.Additive;
					}

					pass.Apply();

					device.DrawIndexedPrimitives( PrimitiveType.TriangleList, meshPart.VertexOffset, 0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount );

					// States are restored after every pass so glass settings never carry into the
					// next pass or mesh part.
					device.DepthStencilState = DepthStencilState;
					device.BlendState = BlendState;
				}
			}
		}
	}
}
