// Stand-in for Unity's Social (the sign-in stand-in: Authenticate answers false), Animation and
// AnimationClip (clips by name, Play), AudioSource and AudioClip (nothing is heard: playing logs).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string userName { get { return "Uninitialized"; } }
            public string id { get { return "0"; } }
            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: authentication is not available");
                if (callback != null) callback(false);
            }
        }

        static readonly ILocalUser user = new LocalUser();
        public static ILocalUser localUser { get { return user; } }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] List<string> clipNames = new List<string>();
        [NonSerialized] string playing;
        [NonSerialized] float playStart;

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = clipNames.IndexOf(newName);
            if (i >= 0) clips[i] = clip; else { clips.Add(clip); clipNames.Add(newName); }
        }

        public AnimationClip GetClip(string name) { int i = clipNames.IndexOf(name); return i >= 0 ? clips[i] : null; }

        // Plays the default clip (adding it under its name if needed).
        public bool Play(PlayMode mode = PlayMode.StopSameLayer)
        {
            if (clip == null) return false;
            if (GetClip(clip.name) != clip) AddClip(clip, clip.name);
            return Play(clip.name, mode);
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            if (GetClip(animation) == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            playing = animation;
            playStart = Time.time;
            return true;
        }

        public void Stop() { playing = null; }

        // A clip with a length stops after it unless it loops; a clip without one plays until stopped.
        public bool IsPlaying(string name) { return playing == name && Running(); }
        public bool isPlaying { get { return playing != null && Running(); } }

        bool Running()
        {
            AnimationClip c = GetClip(playing);
            if (c == null) return false;
            WrapMode m = c.wrapMode;
            return c.length <= 0 || m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever || Time.time - playStart < c.length;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] AudioClip playing;
        [NonSerialized] float playStart;

        public bool isPlaying { get { return playing != null && (loop || Time.time - playStart < playing.length); } }

        public void Play()
        {
            if (clip == null) return;
            playing = clip;
            playStart = Time.time;
            Debug.Log("Play: " + clip.name);
        }

        public void Stop() { playing = null; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            Debug.Log("PlayOneShot: " + clip.name);
        }
    }
}
