/*
 * Stores audio clips by key, and adding a key again replaces the earlier clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SimpleFramework.Manager
{
    public class MusicManager : MonoBehaviour
    {
        Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();

        public void Add(string key, AudioClip value)
        {
            mClips[key] = value;
        }
    }
}
