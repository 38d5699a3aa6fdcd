// Stand-in for the Unity engine: only the members that src/, the player and the tests use.
// Nothing is rendered; what the engine would show or do is written to the console, a line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using StbImageWriteSharp;

namespace UnityEngine {
	public class HideInInspector : Attribute {}

	public class Object {
		public string name;

		/// <summary>
		/// Unlike Unity, which destroys the object, this stub does nothing, so the object stays
		/// usable.
		/// </summary>
		public static void Destroy(Object obj) {}
	}

	public class MonoBehaviour : Object {
		// Calls the named method, private ones too, as Unity does.
		public void SendMessage(string methodName, object value = null) {
			// A method that is not found makes Invoke throw here, while Unity's SendMessage by
			// default only logs an error. Here only this object's own methods are called, not
			// those of other components.
			GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Invoke(this, value == null ? null : new[] { value });
		}

		public void Invoke(string methodName, float time) {
			// The call runs on a thread-pool thread once the delay ends, not on the main thread
			// between frames as in Unity.
			Task.Delay(TimeSpan.FromSeconds(time)).ContinueWith(task => SendMessage(methodName));
		}
	}

	public class Texture : Object {}

	public class AudioClip : Object {}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Texture {
		int width, height;
		byte[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 3];
		}

		// No renderer here: the pixels stay black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {}

		public byte[] EncodeToPNG() {
			MemoryStream png = new MemoryStream();
			new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, png);
			return png.ToArray();
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector3 point) {
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, width, height);
		}
	}

	public struct Color {
		public static Color black = new Color();
	}

	public enum KeyCode { None, Escape }

	public enum ScreenOrientation { Portrait, LandscapeLeft }

	public enum FullScreenMovieControlMode { Full }

	public enum FullScreenMovieScalingMode { AspectFit }

	// The caller sets this frame's input.
	public static class Input {
		public static Vector3 mousePosition;
		public static bool mouseButtonDown;
		public static KeyCode keyDown;

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && mouseButtonDown;
		}

		public static bool GetKeyDown(KeyCode key) {
			return key == keyDown;
		}
	}

	// A portrait phone.
	public static class Screen {
		public static int width = 720;
		public static int height = 1280;
		static ScreenOrientation current;

		public static ScreenOrientation orientation {
			get { return current; }
			set {
				current = value;
				Console.WriteLine("Screen.orientation " + value);
			}
		}
	}

	public static class Application {
		public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Zenvafen")).FullName;
		public static event Action quitting;

		public static void OpenURL(string url) {
			Console.WriteLine("OpenURL " + url);
		}

		public static void Quit() {
			Console.WriteLine("Quit");
			quitting?.Invoke();
		}
	}

	// Kept in a text file in persistentDataPath, a "key value" line each, so values last from one run to the next.
	public static class PlayerPrefs {
		static string file {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, string> Load() {
			if(!File.Exists(file))
				return new Dictionary<string, string>();
			return File.ReadAllLines(file).Select(line => line.Split(' ', 2)).ToDictionary(pair => pair[0], pair => pair[1]);
		}

		public static int GetInt(string key) {
			string value;
			return Load().TryGetValue(key, out value) ? int.Parse(value) : 0;
		}

		public static void SetInt(string key, int value) {
			SetString(key, value.ToString());
		}

		public static void SetString(string key, string value) {
			Dictionary<string, string> prefs = Load();
			prefs[key] = value;
			File.WriteAllLines(file, prefs.Select(pref => pref.Key + " " + pref.Value));
			Console.WriteLine("PlayerPrefs " + key + " " + value);
		}
	}

	public struct Ray {
		public Vector3 origin;
	}

	public class AudioSource {
		public void PlayOneShot(AudioClip clip) {
			Console.WriteLine("PlayOneShot " + clip.name);
		}
	}

	public class Camera : Object {
		public static Camera main = new Camera();
		public AudioSource audio = new AudioSource();

		public Ray ScreenPointToRay(Vector3 position) {
			// The ray's origin is the screen point itself, whereas Unity gives a world-space
			// origin.
			return new Ray { origin = position };
		}
	}

	public class Transform : Object {
		public string tag;
		// The screen area that the model covers, in Input.mousePosition's pixels.
		public Rect area;

		public bool CompareTag(string tag) {
			return this.tag == tag;
		}
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public static class Physics {
		// The models in the scene, nearest first; the caller fills it.
		public static List<Transform> models = new List<Transform>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			// maxDistance is ignored here. The hit is the first model in the list whose screen
			// area holds the point, where Unity tests colliders in 3D.
			hitInfo = new RaycastHit { transform = models.Find(model => model.area.Contains(ray.origin)) };
			return hitInfo.transform != null;
		}
	}

	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;
	}

	public static class Handheld {
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) {
			Console.WriteLine("PlayFullScreenMovie " + path);
		}
	}

	public static class GUI {
		public static void DrawTexture(Rect position, Texture image) {
			Console.WriteLine("DrawTexture " + image.name + " " + position);
		}
	}
}
