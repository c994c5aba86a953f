/*
 * Groups one audio type's clips with indices of recently played clips.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioCollection
{
	public audioTypes audioType;
	public AudioClip[] audioClips;
	internal List<int> recentlyPlayed = new List<int>();
}
