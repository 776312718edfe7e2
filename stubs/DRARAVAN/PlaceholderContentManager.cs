// Stand-in for the game's missing art: a ContentManager that gives blank placeholders for the assets of the game's content set (ContentSet.txt) when no .xnb exists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.Drawing.Collision;
using DRARAVAN.Drawing.Effects;
using DRARAVAN.Drawing.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN
{
    /// <summary>
    /// Loads a real asset when its .xnb file exists. Otherwise an asset named in ContentSet.txt
    /// (in the root directory) gets a blank placeholder of its kind, with the named parts the file
    /// lists, and any other name throws ContentLoadException, as a missing file does.
    /// </summary>
    public class PlaceholderContentManager : ContentManager
    {
        private const int TextureSize = 16;
        private const int SpriteSize = 32;

        /// <summary>
        /// One asset of the content set: its kind, the optional number after its name and the
        /// indented part lines below it, split into words.
        /// </summary>
        private class Asset
        {
            public string Kind;
            public string Argument;
            public List<string[]> Parts = new List<string[]>();
        }

        private Dictionary<string, Asset> _contentSet;
        private readonly Dictionary<string, object> _placeholders = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private VertexBuffer _emptyVertices;
        private IndexBuffer _emptyIndices;

        public PlaceholderContentManager(IServiceProvider serviceProvider, string rootDirectory)
            : base(serviceProvider, rootDirectory)
        {
        }

        /// <summary>
        /// The asset from its .xnb, or else its placeholder (one per name, made on first load);
        /// a name outside the content set, or a T other than its kind, throws
        /// ContentLoadException.
        /// </summary>
        public override T Load<T>(string assetName)
        {
            string name = assetName.Replace('/', '\\');
            string file = Path.Combine(AppContext.BaseDirectory, RootDirectory, name.Replace('\\', '/') + ".xnb");
            if (File.Exists(file))
            {
                return base.Load<T>(assetName);
            }

            // Unlike MonoGame's ContentManager, which throws ContentLoadException for any asset
            // without an .xnb, this one falls back to ContentSet.txt, read once on the first
            // missing file, and gives a blank placeholder for every name listed there.
            if (_contentSet == null)
            {
                _contentSet = ReadContentSet();
            }
            Asset asset;
            if (!_contentSet.TryGetValue(name, out asset))
            {
                throw new ContentLoadException("The content file was not found: " + assetName);
            }
            // The kind must equal T's own type name, so asking for a base type, such as
            // Load<Texture> for a Texture2D entry, throws here. MonoGame would return the loaded
            // object cast to T.
            if (asset.Kind != typeof(T).Name)
            {
                throw new ContentLoadException("Asset " + assetName + " is a " + asset.Kind + ", not a " + typeof(T).Name);
            }
            object placeholder;
            // Placeholders are kept in this dictionary, not in the base class's loaded-asset
            // table. The base Unload therefore neither clears nor disposes them, and a later Load
            // of the same name, in any letter case, returns the same object.
            if (!_placeholders.TryGetValue(name, out placeholder))
            {
                placeholder = MakePlaceholder(asset);
                _placeholders[name] = placeholder;
            }
            return (T)placeholder;
        }

        private Dictionary<string, Asset> ReadContentSet()
        {
            Dictionary<string, Asset> set = new Dictionary<string, Asset>(StringComparer.OrdinalIgnoreCase);
            Asset current = null;
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(Path.Combine(RootDirectory, "ContentSet.txt"))))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0 || words[0].StartsWith("#"))
                    {
                        continue;
                    }
                    if (char.IsWhiteSpace(line[0]))
                    {
                        current.Parts.Add(words);
                    }
                    else
                    {
                        current = new Asset { Kind = words[0], Argument = words.Length > 2 ? words[2] : null };
                        set[words[1]] = current;
                    }
                }
            }
            return set;
        }

        private GraphicsDevice Device
        {
            get { return ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice; }
        }

        private object MakePlaceholder(Asset asset)
        {
            switch (asset.Kind)
            {
                case "Texture2D":
                    return MakeTexture(TextureSize, TextureSize);
                case "TextureCube":
                    TextureCube cube = new TextureCube(Device, TextureSize, false, SurfaceFormat.Color);
                    for (int face = 0; face < 6; face++)
                    {
                        cube.SetData((CubeMapFace)face, new Color[TextureSize * TextureSize]);
                    }
                    return cube;
                case "SpriteFont":
                    return MakeFont(int.Parse(asset.Argument));
                case "Effect":
                    return new DRARAVANEffect(Device);
                case "Model":
                    return MakeModel(asset.Parts);
                case "SpriteManager":
                    Dictionary<string, Rectangle> sprites = new Dictionary<string, Rectangle>();
                    foreach (string[] part in asset.Parts)
                    {
                        sprites[part[1]] = new Rectangle(0, 0, SpriteSize, SpriteSize);
                    }
                    return new SpriteManager(MakeTexture(SpriteSize, SpriteSize), sprites);
                case "AnimationClip":
                    double seconds = asset.Argument == null ? 1 : Number(asset.Argument);
                    return new AnimationClip(TimeSpan.FromSeconds(seconds));
                case "ParticleEffect":
                    return new ParticleEffect(TimeSpan.FromSeconds(asset.Argument == null ? 0.5 : Number(asset.Argument)));
                case "BSPTree":
                    List<Triangle3D> triangles = new List<Triangle3D>();
                    foreach (string[] part in asset.Parts)
                    {
                        Vector3 a = Point(part, 1), b = Point(part, 4), c = Point(part, 7), d = Point(part, 10);
                        triangles.Add(new Triangle3D(a, b, c));
                        triangles.Add(new Triangle3D(a, c, d));
                    }
                    return new BSPTree(triangles);
                default:
                    throw new ContentLoadException("No placeholder for kind " + asset.Kind);
            }
        }

        private Texture2D MakeTexture(int width, int height)
        {
            Texture2D texture = new Texture2D(Device, width, height);
            texture.SetData(new Color[width * height]);
            return texture;
        }

        /// <summary>
        /// Printable ASCII, each glyph a box outline half as wide as the line is high and, like a
        /// capital letter, three fifths as tall (space blank), so text shows its layout; other
        /// characters draw as '?'.
        /// </summary>
        private SpriteFont MakeFont(int lineSpacing)
        {
            int width = Math.Max(4, lineSpacing / 2);
            int height = Math.Max(4, lineSpacing * 3 / 5);
            Color[] pixels = new Color[2 * width * lineSpacing];
            for (int y = 1; y < height - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    if (x == 1 || x == width - 2 || y == 1 || y == height - 2)
                    {
                        pixels[y * 2 * width + x] = Color.White;
                    }
                }
            }
            Texture2D texture = new Texture2D(Device, 2 * width, lineSpacing);
            texture.SetData(pixels);

            List<Rectangle> bounds = new List<Rectangle>();
            List<Rectangle> cropping = new List<Rectangle>();
            List<char> characters = new List<char>();
            List<Vector3> kerning = new List<Vector3>();
            for (char c = ' '; c <= '~'; c++)
            {
                characters.Add(c);
                bounds.Add(new Rectangle(c == ' ' ? width : 0, 0, width, lineSpacing));
                cropping.Add(new Rectangle(0, 0, width, lineSpacing));
                kerning.Add(new Vector3(0, width, 0));
            }
            return new SpriteFont(texture, bounds, cropping, characters, lineSpacing, 0, kerning, '?');
        }

        /// <summary>
        /// A root bone with the listed bones under it, a mesh with one empty part for each "mesh"
        /// line, and the listed clips in Tag.
        /// </summary>
        private Model MakeModel(List<string[]> parts)
        {
            ModelBone root = new ModelBone { Name = "Root", Index = 0, Transform = Matrix.Identity, ModelTransform = Matrix.Identity };
            List<ModelBone> bones = new List<ModelBone> { root };
            List<ModelMesh> meshes = new List<ModelMesh>();
            Dictionary<string, AnimationClip> clips = null;
            foreach (string[] part in parts)
            {
                switch (part[0])
                {
                    case "bone":
                        float yaw = part.Length > 5 ? MathHelper.ToRadians(Number(part[5])) : 0;
                        float pitch = part.Length > 6 ? MathHelper.ToRadians(Number(part[6])) : 0;
                        Matrix transform = Matrix.CreateFromYawPitchRoll(yaw, pitch, 0) * Matrix.CreateTranslation(Point(part, 2));
                        ModelBone bone = new ModelBone { Name = part[1], Index = bones.Count, Parent = root, Transform = transform, ModelTransform = transform };
                        root.AddChild(bone);
                        bones.Add(bone);
                        break;
                    case "mesh":
                        meshes.Add(MakeMesh(root));
                        break;
                    case "clip":
                        string clipName = string.Join(" ", part, 2, part.Length - 2);
                        if (clips == null)
                        {
                            clips = new Dictionary<string, AnimationClip>();
                        }
                        clips[clipName] = new AnimationClip(TimeSpan.FromSeconds(Number(part[1])));
                        break;
                }
            }
            Model model = new Model(Device, bones, meshes);
            model.Root = root;
            model.Tag = clips;
            return model;
        }

        /// <summary>
        /// One part of one triangle with all corners at the origin, so it draws nothing whatever
        /// shader runs; its effect is a DRARAVANEffect.
        /// </summary>
        private ModelMesh MakeMesh(ModelBone root)
        {
            if (_emptyVertices == null)
            {
                _emptyVertices = new VertexBuffer(Device, VertexPositionNormalTexture.VertexDeclaration, 3, BufferUsage.WriteOnly);
                _emptyVertices.SetData(new VertexPositionNormalTexture[3]);
                _emptyIndices = new IndexBuffer(Device, IndexElementSize.SixteenBits, 3, BufferUsage.WriteOnly);
                _emptyIndices.SetData(new short[] { 0, 1, 2 });
            }
#pragma warning disable CS0618 // ModelMeshPart's constructor is the way to build a part by hand
            ModelMeshPart part = new ModelMeshPart
            {
                VertexBuffer = _emptyVertices,
                IndexBuffer = _emptyIndices,
                NumVertices = 3,
                PrimitiveCount = 1
            };
#pragma warning restore CS0618
            ModelMesh mesh = new ModelMesh(Device, new List<ModelMeshPart> { part });
            mesh.Name = "Placeholder";
            mesh.ParentBone = root;
            part.Effect = new DRARAVANEffect(Device);
            root.AddMesh(mesh);
            return mesh;
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static Vector3 Point(string[] words, int start)
        {
            return new Vector3(Number(words[start]), Number(words[start + 1]), Number(words[start + 2]));
        }
    }
}
