// Stand-in for the absent DRARAVAN engine's DRARAVANEffect: the effect of the game's model parts, here a blank effect carrying the parameters and techniques the game uses by name.
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing.Effects
{
    /// <summary>
    /// A blank effect: its shaders draw nothing, but it has every parameter the game sets or reads
    /// by name and the techniques it picks (two or more, and "Cloak"). Placeholder content uses it
    /// for every Effect it makes.
    /// </summary>
    public class DRARAVANEffect : Effect
    {
        /// <summary>
        /// The parameters: name, class, type, columns and array length (0 = not an array).
        /// </summary>
        private static readonly (string Name, EffectParameterClass Class, EffectParameterType Type, int Columns, int Count)[] ParameterTable =
        {
            ("DistortionScale", EffectParameterClass.Scalar, EffectParameterType.Single, 1, 0),
            ("LightPos", EffectParameterClass.Vector, EffectParameterType.Single, 3, 16),
            ("LightColor", EffectParameterClass.Vector, EffectParameterType.Single, 3, 16),
            ("LightInnerRadius", EffectParameterClass.Scalar, EffectParameterType.Single, 1, 16),
            ("InvEdgeRadius", EffectParameterClass.Scalar, EffectParameterType.Single, 1, 16),
            ("LightCount", EffectParameterClass.Scalar, EffectParameterType.Int32, 1, 0),
            ("WaterLevel", EffectParameterClass.Scalar, EffectParameterType.Single, 1, 0),
            ("LightDirection", EffectParameterClass.Vector, EffectParameterType.Single, 3, 0),
            ("EyeWaterConstants", EffectParameterClass.Vector, EffectParameterType.Single, 3, 0),
            ("EmissiveColor", EffectParameterClass.Vector, EffectParameterType.Single, 4, 0),
            ("ReflectionMap", EffectParameterClass.Object, EffectParameterType.Texture2D, 0, 0),
        };

        private static readonly string[] TechniqueNames = { "Main", "Reflection", "Cloak" };

        // The vertex shader puts every vertex outside the clip volume and the pixel shader writes
        // transparent black, so the effect draws nothing.
        private const string VertexShader =
            "attribute vec4 vs_v0;\nvoid main()\n{\n\tgl_Position = vec4(2.0, 2.0, 2.0, 1.0) + vs_v0 * 0.0;\n}\n";
        private const string PixelShader =
            "void main()\n{\n\tgl_FragColor = vec4(0.0);\n}\n";

        private static readonly byte[] PlaceholderCode = WriteEffectCode();

        internal DRARAVANEffect(GraphicsDevice device)
            : base(device, PlaceholderCode)
        {
        }

        protected DRARAVANEffect(DRARAVANEffect cloneSource)
            : base(cloneSource)
        {
        }

        public Color EmissiveColor
        {
            get { return new Color(Parameters["EmissiveColor"].GetValueVector4()); }
            set { Parameters["EmissiveColor"].SetValue(value.ToVector4()); }
        }

        public Texture2D ReflectionMap
        {
            get { return Parameters["ReflectionMap"].GetValueTexture2D(); }
            set { Parameters["ReflectionMap"].SetValue(value); }
        }

        /// <summary>
        /// Writes the effect in MonoGame's MGFX format for OpenGL (version 10, profile 0): header,
        /// no constant buffers, the two GLSL shaders, the parameters, the techniques (one pass
        /// each), and the closing signature.
        /// </summary>
        private static byte[] WriteEffectCode()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("MGFX"));
            writer.Write((byte)10);
            writer.Write((byte)0);
            writer.Write(0x5052564D); // effect key: the device caches effects by it

            writer.Write(0); // constant buffers
            writer.Write(2); // shaders
            WriteShader(writer, true, VertexShader);
            WriteShader(writer, false, PixelShader);

            writer.Write(ParameterTable.Length);
            foreach (var p in ParameterTable)
            {
                WriteParameterHead(writer, p.Class, p.Type, p.Name, p.Columns);
                if (p.Count == 0)
                {
                    WriteParameterTail(writer, p.Type, p.Columns);
                }
                else
                {
                    writer.Write(p.Count); // array elements, then no structure members
                    for (int i = 0; i < p.Count; i++)
                    {
                        WriteParameterHead(writer, p.Class, p.Type, "", p.Columns);
                        WriteParameterTail(writer, p.Type, p.Columns);
                    }
                    writer.Write(0);
                }
            }

            writer.Write(TechniqueNames.Length);
            foreach (string name in TechniqueNames)
            {
                writer.Write(name);
                writer.Write(0); // annotations
                writer.Write(1); // passes
                writer.Write("P0");
                writer.Write(0); // annotations
                writer.Write(0); // vertex shader index
                writer.Write(1); // pixel shader index
                writer.Write(false); // no blend, depth-stencil or rasterizer state
                writer.Write(false);
                writer.Write(false);
            }

            writer.Write(Encoding.ASCII.GetBytes("MGFX"));
            writer.Flush();
            return stream.ToArray();
        }

        private static void WriteShader(BinaryWriter writer, bool vertex, string glsl)
        {
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            writer.Write(vertex);
            writer.Write(code.Length);
            writer.Write(code);
            writer.Write((byte)0); // samplers
            writer.Write((byte)0); // constant buffers
            if (vertex)
            {
                writer.Write((byte)1);
                writer.Write("vs_v0");
                writer.Write((byte)VertexElementUsage.Position);
                writer.Write((byte)0);
                writer.Write((short)0);
            }
            else
            {
                writer.Write((byte)0);
            }
        }

        // Class, type, name, semantic, annotations, rows and columns.
        private static void WriteParameterHead(BinaryWriter writer, EffectParameterClass parameterClass,
                                               EffectParameterType type, string name, int columns)
        {
            writer.Write((byte)parameterClass);
            writer.Write((byte)type);
            writer.Write(name);
            writer.Write("");
            writer.Write(0);
            writer.Write((byte)(columns == 0 ? 0 : 1));
            writer.Write((byte)columns);
        }

        // No elements, no structure members, then the initial value (zeros) of a number.
        private static void WriteParameterTail(BinaryWriter writer, EffectParameterType type, int columns)
        {
            writer.Write(0);
            writer.Write(0);
            if (type == EffectParameterType.Single || type == EffectParameterType.Int32)
            {
                for (int i = 0; i < columns; i++)
                {
                    writer.Write(0f);
                }
            }
        }
    }
}
