// Stand-in for Unity: assets (TextAsset, AudioClip, Sprite, ...) and Resources, which reads them
// from the files under the program's Resources/ folder.
using System;
using System.IO;

namespace UnityEngine {

	public class TextAsset : Object {
		readonly string content;
		public TextAsset () : this("") {}
		public TextAsset (string text) { content = text; }
		public string text { get { return content; } }
		public override string ToString () { return content; }
	}

	public class AudioClip : Object {
		public float length { get; internal set; }
	}

	public class Texture : Object {
		public int width, height;
	}

	public class RenderTexture : Texture {}

	public class Sprite : Object {
		public Rect rect;
		public Vector4 border;
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }
		public static Sprite Create (string name) { return new Sprite { name = name }; }
	}

	public class Shader : Object {
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;
		public Material (Shader shader) { this.shader = shader; }
	}

	public class ResourceRequest : AsyncOperation {
		public Object asset { get; internal set; }
	}

	public static class Resources {
		/// The folder that holds the game's resources: Resources/ beside the program.
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load (string path) {
			string file = Path.Combine(Root, path);
			string name = Path.GetFileName(path);
			// Only a .txt file becomes a TextAsset here, while Unity also reads .bytes, .json and
			// other text extensions as TextAsset.
			if (File.Exists(file + ".txt")) return new TextAsset(File.ReadAllText(file + ".txt")) { name = name };
			if (File.Exists(file + ".wav")) return new AudioClip { name = name, length = WavLength(file + ".wav") };
			// The sprite gets no size from the image, so its rect and bounds stay zero, unlike
			// Unity.
			if (File.Exists(file + ".png")) return new Sprite { name = name };
			return null;
		}

		public static T Load<T> (string path) where T : Object { return Load(path) as T; }

		public static ResourceRequest LoadAsync (string path) {
			// The asset is read at once on this call; only isDone waits for the next frame.
			return new ResourceRequest { asset = Load(path), readyFrame = World.FrameCount + 1 };
		}

		/// The play time that a PCM wave file's header gives: data bytes over bytes per second.
		static float WavLength (string file) {
			using (BinaryReader r = new BinaryReader(File.OpenRead(file))) {
				r.ReadBytes(12);
				int byteRate = 0;
				while (r.BaseStream.Position + 8 <= r.BaseStream.Length) {
					string id = new string(r.ReadChars(4));
					int size = r.ReadInt32();
					if (id == "fmt ") {
						r.ReadBytes(8);
						byteRate = r.ReadInt32();
						r.ReadBytes(size - 12);
					} else if (id == "data") {
						return byteRate > 0 ? (float)size / byteRate : 0f;
					} else {
						r.ReadBytes(size);
					}
				}
			}
			return 0f;
		}
	}
}
