// Stand-in for the engine API (headless): renderers, 2D box colliders, animator and audio (state only), sprites and clips.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Rect rect = new Rect(0, 0, 100, 100);

        public Sprite()
        {
            name = "Sprite";
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    // Centred on the transform (plus offset), scaled by localScale; not rotated.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        private Vector2 Center => (Vector2)transform.position + new Vector2(offset.x * transform.localScale.x, offset.y * transform.localScale.y);
        private Vector2 Half => new Vector2(Math.Abs(size.x * transform.localScale.x) / 2, Math.Abs(size.y * transform.localScale.y) / 2);
        internal float Area => Half.x * Half.y * 4;

        internal bool Overlaps(BoxCollider2D other)
        {
            Vector2 distance = Center - other.Center;
            return Math.Abs(distance.x) < Half.x + other.Half.x && Math.Abs(distance.y) < Half.y + other.Half.y;
        }

        internal bool Contains(Vector2 point)
        {
            Vector2 distance = point - Center;
            return Math.Abs(distance.x) <= Half.x && Math.Abs(distance.y) <= Half.y;
        }
    }

    // Records what it is told: calls lists every Play/SetTrigger/SetBool as "Play name", "SetTrigger name", "SetBool name True".
    public class Animator : Behaviour
    {
        public List<string> calls = new List<string>();

        public void Play(string stateName)
        {
            calls.Add("Play " + stateName);
        }

        public void SetTrigger(string name)
        {
            calls.Add("SetTrigger " + name);
        }

        public void SetBool(string name, bool value)
        {
            calls.Add("SetBool " + name + " " + value);
        }
    }

    public sealed class AudioClip : Object
    {
        public float length = 1;

        public AudioClip()
        {
            name = "AudioClip";
        }
    }

    // Play() makes isPlaying true for clip.length seconds of real (unscaled) time.
    public class AudioSource : Behaviour
    {
        private double _playingUntil;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => Time._unscaledTime < _playingUntil;

        public void Play()
        {
            _playingUntil = clip == null ? 0 : Time._unscaledTime + clip.length;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where it plays the clip once scaled by
        /// volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
        }
    }
}
