// Stand-in for the Unity engine: the built-in components, Resources and the 2D raycast. Nothing is
// drawn, animated or played: each keeps the state the scripts read, and sound is logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        /// <summary>The project's sorting layers, back to front.</summary>
        internal static readonly string[] layers = { "Default", "Stock", "Draw", "Row0", "Row1", "Row2", "Row3", "Dragged" };

        public Sprite sprite;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name)
        {
            return name == state;
        }
    }

    public struct AnimatorClipInfo
    {
    }

    /// <summary>Each trigger leads to the state of the same name; there are no clips.</summary>
    public class Animator : Behaviour
    {
        string state = "";

        public void SetTrigger(string name)
        {
            state = name;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Stands in for the speaker: each sound is logged with its clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;

        public void PlayOneShot(AudioClip oneShot)
        {
            Debug.Log("Sound " + oneShot.name + " pitch " + pitch);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>A Sprite from Resources/PATH.png beside the program; null where no file is.</summary>
        public static T Load<T>(string path) where T : Object
        {
            Object found;
            if (!loaded.TryGetValue(path, out found))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
                found = File.Exists(file) ? new Sprite { name = Path.GetFileNameWithoutExtension(file) } : null;
                loaded[path] = found;
            }
            return found as T;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The enabled box collider whose box holds the origin; where several do, the one whose
        /// sprite draws on top. The direction is not used: the scripts cast at a point.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hits = Engine.Find<BoxCollider2D>().Where(c => c.enabled && Holds(c, origin));
            return new RaycastHit2D { collider = hits.OrderBy(DrawOrder).LastOrDefault() };
        }

        static bool Holds(BoxCollider2D box, Vector2 point)
        {
            Vector2 centre = (Vector2)box.transform.position + box.offset;
            return Math.Abs(point.x - centre.x) <= box.size.x / 2f && Math.Abs(point.y - centre.y) <= box.size.y / 2f;
        }

        static long DrawOrder(Collider2D c)
        {
            SpriteRenderer r = c.GetComponent<SpriteRenderer>();
            return r == null ? long.MinValue : Array.IndexOf(SpriteRenderer.layers, r.sortingLayerName) * 100000L + r.sortingOrder;
        }
    }

    /// <summary>An orthographic camera looking at its position, filling the screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get { return Engine.Find<Camera>().FirstOrDefault(); }
        }

        float HalfWidth
        {
            get { return orthographicSize * Screen.width / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(transform.position.x + (position.x / Screen.width * 2f - 1f) * HalfWidth,
                transform.position.y + (position.y / Screen.height * 2f - 1f) * orthographicSize, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - transform.position.x) / HalfWidth / 2f + 0.5f,
                (position.y - transform.position.y) / orthographicSize / 2f + 0.5f, position.z - transform.position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
