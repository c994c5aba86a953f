/*
 * Plays music and pooled sound effects from one AudioManager that survives scene loads. The first
 * instance to wake keeps itself and registers its AudioCollections in a static table indexed by
 * audioTypes. Any later copy hands its level music and collections to that instance, re-registers
 * them, and destroys itself. Effect requests pass through PlayCollection or PlayfromString, which
 * may check distance from the camera, then PlayFromCollection picks a clip and an idle
 * AudioSource. The toggles flip the "music" and "sfx" entries of DataManager.settings, which the
 * playback paths read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour{
	
	internal static AudioManager instance;
	public AudioSource[] thisAudioSources;
	public AudioSource thisMusic;
	public AudioClip music1;
	public AudioClip music2;
	public AudioCollection[] audioCollections;
	public List<AudioSource> loopingAudioSources = new List<AudioSource>();
	
	private AudioCollection collectionToPlay;
	private int clip;
	
	private Vector3 audioPos = new Vector3();
	
	/// <summary>
	/// Shared by every instance and indexed by (int)audioTypes, so each enum value registered must
	/// be below 100. A later registration of a type replaces the earlier one, and types that are
	/// not registered again keep their old collection.
	/// </summary>
	private static AudioCollection[] audioCollectionList = new AudioCollection[100];
	
	public void Awake(){
		OwnAwake();
	}
	
	private void OwnAwake(){
		
		if(instance == null){
		
		instance = this;
		GameObject.DontDestroyOnLoad(transform.gameObject);
		
		for(int i=0; i<audioCollections.Length; i++){
			audioCollectionList[(int)audioCollections[i].audioType] = audioCollections[i];
		}
		
		
		}else{
		
		// A duplicate from a newly loaded scene leaves the surviving instance in place but gives
		// it this scene's level music and collections before it is destroyed.
		instance.music2 = music2;
		instance.audioCollections = audioCollections;
		
		for(int i=0; i<audioCollections.Length; i++){
			audioCollectionList[(int)audioCollections[i].audioType] = audioCollections[i];
		}
		
		GameObject.Destroy(gameObject);
		}
		
	}
	
	public void Start(){
		OwnStart();
	}
	
	private void OwnStart(){
	
	    // MusicFadeIn sets the volume to 0 and adds 0.1 before its first yield. So the volume of 1
	    // that StartMusic sets is 0.1 by the time this call returns, and it then climbs 0.1 every
	    // 0.3 s, about 3 s in all.
	    if(DataManager.settings["music"] == 1 && GameManager.instance.gameScene == gameScenes.mainMenu){
		thisMusic.volume = 0f;
		StartMusic();
		StartCoroutine(MusicFadeIn());
		}
		
	}
	
	internal void MuteMusic(bool state){
		thisMusic.mute = state;
	}
	
	internal void MuteSfx(bool state){
		for(int i=0; i<thisAudioSources.Length; i++){
			thisAudioSources[i].mute = state;
		}
	}
	
	internal void MuteLoopingSound(bool state){
		for(int i=0; i<loopingAudioSources.Count; i++){
		if(loopingAudioSources[i] != null){
		loopingAudioSources[i].mute = state;
		}
		}
	}
	
	internal void StartMusic(){
		thisMusic.mute = true;
		thisMusic.volume = 1f;
		thisMusic.clip = music1;
		if(!thisMusic.isPlaying && DataManager.settings["music"] == 1){
			thisMusic.Play();
		}
		thisMusic.mute = false;
	}
	
	internal void LevelMusic(){
		thisMusic.mute = true;
		thisMusic.volume = 1f;
		thisMusic.clip = music2;
		thisMusic.mute = false;
		if(!thisMusic.isPlaying){
			thisMusic.Play();
		}
	}
	
	internal void MusicPitch(float pitch){
		if(DataManager.settings["music"] == 1 && thisMusic.pitch != pitch){
			thisMusic.pitch = pitch;
		}
	}
	
	internal IEnumerator MusicFadeOut(){
		while (thisMusic.volume > 0f){
			thisMusic.volume = thisMusic.volume - 0.1f;
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	internal IEnumerator MusicFadeIn(){
		thisMusic.volume = 0f;
		while (thisMusic.volume < 1f){
			thisMusic.volume = thisMusic.volume + 0.1f;
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	internal void MusicToggle(){
		if(DataManager.settings["music"] == 1){
			thisMusic.mute = true;
			thisMusic.Stop();
			DataManager.settings["music"] = 0;
		}else{
			// The setting must be switched on before StartMusic runs, because StartMusic only
			// calls Play when the setting is 1.
			DataManager.settings["music"] = 1;
			if(GameManager.instance.gameScene == gameScenes.level){
			LevelMusic();
			}else{
			StartMusic();
			}
		}
		
	}
	
	internal void SfxToggle(){
		if(DataManager.settings["sfx"] == 1){
			DataManager.settings["sfx"] = 0;
			AudioManager.instance.MuteLoopingSound(true);
			PlayCollection(audioTypes.click);
		}else{
			DataManager.settings["sfx"] = 1;
			AudioManager.instance.MuteLoopingSound(false);
		}
	}
	
	//Range in meters
	private bool AudioInRange(ref float xPos){
		
		// Outside the intro movie and with a camera present, a sound is in range only when its x
		// lies strictly within 30 units of the camera's x. With the camera at 10, x 39 passes and
		// x 40 fails. In every other case each position counts as in range.
		if(GameManager.instance.gameScene != gameScenes.movieIntro && CameraController.instance != null){
		if(xPos > CameraController.instance.thisTransform.position.x - 30f){
		if(xPos < CameraController.instance.thisTransform.position.x + 30f){
			return true;
		}}return false;
		}else{
		return true;
		}
		
	}
	
	internal void PlayfromString(string soundName, Vector3 pos){
		
		int soundType = 0;
		
		try{
         // A name that matches no audioTypes member and the member whose value is 0 both end up in
         // the fallback branch below.
         soundType = (int)System.Enum.Parse(typeof(audioTypes), soundName);
		 }catch(System.Exception ){
		 soundType = 0;
        }
		
		if(soundType != 0){
		PlayCollection((audioTypes)soundType, pos);
		}else{
			//Probably won't use custom naming for sounds, but this is just here incase
			if(GameManager.instance.gameScene == gameScenes.mapMenu){
			PlayCollection(audioTypes.click);
			}
		}
	}
	
	internal AudioClip GetClip(ref audioTypes audioType){
		
		return audioCollectionList[(int)audioType].audioClips[0];
		
	}
	
	internal void PlayCollection(audioTypes audioType){
		
		audioPos = CameraController.instance.audioListener.transform.position;
		PlayFromCollection(ref audioType, ref audioPos);
		
	}
	
	internal void PlayCollection(audioTypes audioType, Vector3 pos, bool checkRange = true){
		if(!checkRange || AudioInRange(ref pos.x)){
		PlayFromCollection(ref audioType, ref pos);
		}
	}
	
	internal void PlayCollectionDelayed(audioTypes audioType, Vector3 pos, float delay){
		StartCoroutine(PlayCollectionRoutine(audioType, pos, delay));
	}
	
	private IEnumerator PlayCollectionRoutine(audioTypes audioType, Vector3 pos, float delay){
		yield return new WaitForSeconds(delay);
		PlayFromCollection(ref audioType, ref pos);
		yield break;
	}
	
	//////////////////////////////////////////
	
	private void PlayFromCollection(ref audioTypes audioType, ref Vector3 position){
			// Nothing plays while sfx is off, for audioTypes.none, or for a type with no
			// registered collection.
			if(DataManager.settings["sfx"] == 1 && audioType != audioTypes.none && audioCollectionList[(int)audioType] != null){
				
			clip = 0;
			
			// Takes the lowest clip index not in recentlyPlayed, or the last index when every
			// earlier one is listed. The history keeps at most min(clips - 1, 10) entries. With
			// three clips the order cycles 0, 1, 2: after [1, 2] the loop stops at 0, and adding 0
			// drops 1 to leave [2, 0].
			if(audioCollectionList[(int)audioType].audioClips.Length > 1){
				for(int i=1; i<audioCollectionList[(int)audioType].audioClips.Length; i++){
					if(!audioCollectionList[(int)audioType].recentlyPlayed.Contains(clip)){
					break;
					}
					clip = i;
				}
				
				audioCollectionList[(int)audioType].recentlyPlayed.Add(clip);
				if(audioCollectionList[(int)audioType].recentlyPlayed.Count > Mathf.Clamp(audioCollectionList[(int)audioType].audioClips.Length - 1, 0, 10)){
				audioCollectionList[(int)audioType].recentlyPlayed.RemoveAt(0);
				}
			}
			
			// The first idle source is moved to the sound's position and plays the clip. When
			// every source is busy, only the listed truck, cheer, defeat and fanfare types take
			// over source 0, which keeps its old position. Other sounds are dropped.
			for(int i=0; i<thisAudioSources.Length; i++){
			if(!thisAudioSources[i].isPlaying){
				
				if(thisAudioSources[i].transform.position != position){
				thisAudioSources[i].transform.position = position;
				}
				thisAudioSources[i].clip = audioCollectionList[(int)audioType].audioClips[clip];
				thisAudioSources[i].Play();
				break;
			}else{
				//last audiosource - should be the backup audiosource, that cannot be overwritten
				if(i == thisAudioSources.Length-1){
				if(audioType == audioTypes.truckHit || audioType == audioTypes.truckGrunt || audioType == audioTypes.truckDead || audioType == audioTypes.jackCheer || audioType == audioTypes.animalCheer || audioType == audioTypes.defeat || audioType == audioTypes.fanfare){
				thisAudioSources[0].clip = audioCollectionList[(int)audioType].audioClips[clip];
				thisAudioSources[0].Play();
				}
				}
			}
			}
		}
	}
}
