/*
 * Serializable audio entry; volume returns the source's volume, captured on the first read, times
 * a settable factor, so 0.8 × 0.5 gives 0.4.
 */
using UnityEngine;
using System;

[Serializable]
public class AudioItem
{
    public string label;
    public AudioSource source;
    public bool exclusive = false;

    private float _volume = 1f;
    private float _defvolume = -1f;

    public float volume
    {
	get { if( _defvolume == -1f ) _defvolume = source.volume; return _defvolume * _volume; }
	set { _volume = value; }
    }

    public float time { get; set; }
    public Coroutine coroutine { get; set; }
}
