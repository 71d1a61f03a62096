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

    public class AnimationClip : Object { }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] List<string> clipNames = new List<string>();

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

        /// <summary>
        /// Only checks that the name is known and returns true; the mode is ignored and no
        /// animation state runs, whereas Unity starts playing the clip.
        /// </summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            if (GetClip(animation) == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            return true;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// volumeScale has no effect here.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            Debug.Log("PlayOneShot: " + clip.name);
        }
    }
}
