// Stand-in for the Unity engine: renderers, sprites, colliders, canvas, camera, text assets and
// audio. Nothing is drawn; AudioSource prints the clip it plays.
using System;
using System.IO;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Bounds bounds;

        /// <summary>A sprite sized from the PNG header at 100 pixels per unit.</summary>
        internal static Sprite FromPng(string name, string file)
        {
            var header = File.ReadAllBytes(file);
            Func<int, int> bigEndian = i => header[i] << 24 | header[i + 1] << 16 | header[i + 2] << 8 | header[i + 3];
            return new Sprite { name = name, bounds = new Bounds(Vector3.zero, new Vector3(bigEndian(16) / 100f, bigEndian(20) / 100f, 0)) };
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    public class Renderer : Component
    {
        public int sortingOrder;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public override Bounds bounds
        {
            get
            {
                var size = sprite == null ? Vector3.zero : sprite.bounds.size;
                var scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * scale.x, size.y * scale.y, 0));
            }
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Objects)
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera && camera.enabled && go.activeInHierarchy) return camera;
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>An orthographic view of orthographicSize half-height units over the fixed screen.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            var unitsPerPixel = 2 * orthographicSize / Screen.height;
            var centre = transform.position;
            return new Vector3(centre.x + (point.x - Screen.width / 2f) * unitsPerPixel,
                centre.y + (point.y - Screen.height / 2f) * unitsPerPixel, centre.z + point.z);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            Console.WriteLine("sound: " + clip.name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            if (isPlaying && clip != null) Console.WriteLine("sound stopped: " + clip.name);
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null) Console.WriteLine("sound: " + oneShot.name);
        }
    }
}
