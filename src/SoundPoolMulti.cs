/*
 * Extends a sound pool with named sets of alternative clips. SetPool swaps the active clips to a
 * named set and resets lastIndex, and the base clips stay reachable under the name "default". The
 * lookup is rebuilt on Awake and after inspector edits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundPoolMulti : SoundPool {
    [Serializable]
    public class ClipPool {
        public string name;
        public AudioClip[] clips;
    }

    public ClipPool[] variants;
    private Dictionary<string, AudioClip[]> poolDictionary;

    void OnValidate() {
        PopulateDictionary();
    }

    void Awake() {
        PopulateDictionary();
    }

    private void PopulateDictionary() {
        poolDictionary = new Dictionary<string, AudioClip[]>(
            variants.Length + 1
        );
        foreach (var pool in variants) {
            // Sets with empty names are skipped. A duplicate name, or a set named "default", makes
            // Dictionary.Add throw.
            if (pool.name != string.Empty) {
                poolDictionary.Add(pool.name, pool.clips);
            }
        }
        poolDictionary.Add("default", clips);
    }

    public void SetPool(string poolName) {
        AudioClip[] pool;
        // An unknown name leaves the current clips and lastIndex unchanged.
        if (poolDictionary.TryGetValue(poolName, out pool)) {
            clips = pool;
            lastIndex = -1;
        }
    }

    public void SetDefaultPool() {
        SetPool("default");
    }
}
