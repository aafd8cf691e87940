// Stand-in for the Unity engine: not Unity. Resources, textures, sprites, sound, particles, renderers and the animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Reads only files under a Resources folder beside the executable, and only a TextAsset
        /// from ".txt" or a Sprite from ".png". Any other type gives null here, while Unity can
        /// load any asset type from Resources.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".txt"))
            {
                return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") };
            }
            if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png"))
            {
                var image = ImageResult.FromMemory(File.ReadAllBytes(file + ".png"), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                var texture = new Texture2D(image.Width, image.Height);
                for (int i = 0; i < image.Width * image.Height; i++)
                {
                    int x = i % image.Width;
                    int y = image.Height - 1 - i / image.Width;
                    texture.SetPixel(x, y, new Color32(image.Data[i * 4], image.Data[i * 4 + 1], image.Data[i * 4 + 2], image.Data[i * 4 + 3]));
                }
                var sprite = Sprite.Create(texture, new Rect(0, 0, image.Width, image.Height), new Vector2(0.5f, 0.5f));
                sprite.name = Path.GetFileName(path);
                return (T)(Object)sprite;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture2D : Object
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>
        /// The format and mipChain arguments are ignored in this stub.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, while Unity clamps or repeats them
        /// according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            return _pixels[Math.Max(0, Math.Min(y, height - 1)) * width + Math.Max(0, Math.Min(x, width - 1))];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int i = 0; i < block.Length; i++)
            {
                block[i] = GetPixel(x + i % blockWidth, y + i / blockWidth);
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int i = 0; i < blockWidth * blockHeight && i < colors.Length; i++)
            {
                SetPixel(x + i % blockWidth, y + i / blockWidth, colors[i]);
            }
        }

        public Color32[] GetPixels32()
        {
            return _pixels.Select(c => (Color32)c).ToArray();
        }

        public void SetPixels32(Color32[] colors)
        {
            SetPixels(colors.Select(c => (Color)c).ToArray());
        }

        /// <summary>
        /// Does nothing here, while Unity uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        internal override void Release()
        {
            _pixels = new Color[0];
            width = 0;
            height = 0;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int i = 0; i < width * height; i++)
            {
                Color32 c = GetPixel(i % width, height - 1 - i / width);
                data[i * 4] = c.r;
                data[i * 4 + 1] = c.g;
                data[i * 4 + 2] = c.b;
                data[i * 4 + 3] = c.a;
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is ignored and not stored.
            return new Sprite { texture = texture, textureRect = rect };
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only sets isPlaying: no sound plays, and the flag does not clear when a clip would end.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Material : Object
    {
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }

        public void Emit(int count)
        {
            particleCount += count;
        }
    }

    public class Renderer : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        private Color _color = Color.white;

        public Sprite sprite { get; set; }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public class CanvasGroup : Behaviour
    {
        private float _alpha = 1;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        internal List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
        private Dictionary<string, bool> _parameters = new Dictionary<string, bool>();

        /// <summary>
        /// Calls OnStateExit on every behaviour at once for any trigger name. Unity calls it only
        /// when the animator actually leaves a state.
        /// </summary>
        public void SetTrigger(string name)
        {
            _parameters[name] = true;
            foreach (StateMachineBehaviour behaviour in Behaviours.ToList())
            {
                behaviour.OnStateExit(this, new AnimatorStateInfo(), 0);
            }
        }

        public void ResetTrigger(string name)
        {
            _parameters[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return _parameters.TryGetValue(name, out value) && value;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return Behaviours.OfType<T>().FirstOrDefault();
        }
    }
}
