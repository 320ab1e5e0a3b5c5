/*
 * Plays announcer clips on this object's AudioSource, either at once or through a
 * first-in-first-out queue that Update drains whenever the source is idle. A clip's name can be
 * flashed as a message, with underscores turned to spaces and "player" replaced by the active
 * team's user name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager:MonoBehaviour {
	public GameController gameController;
	public AudioClip endOfTheGame;
	public AudioClip linesUpForPenaltyKick;
	public AudioClip[] goals;
	public AudioClip[] misses;
	public AudioClip[] blocks;
	
	private List<AudioClip> queue=new List<AudioClip>();
	
	// Update is called once per frame
	void Update () {
		
		if(!audio.isPlaying&&queue.Count>0){
			playClipQueue(queue[0],false);

		}
	}
	
	
	public void playClipQueue(AudioClip clip)
	{
		playClipQueue(clip,true);
    }

	public void playRandomClipQueue(AudioClip[] clips)
	{
		// The modulo maps the roll to 0..Length-1. An empty array makes Random.Range(0, 0) return
		// 0, and the modulo then throws a division-by-zero exception.
		int index = Random.Range(0, clips.Length * 10000) % clips.Length;
        playClipQueue(clips[index],true);
    }

	private void playClipQueue(AudioClip clip,bool addToQueue)
	{

		if (!audio.isPlaying) {
			if(queue.Count==0){
				playClip(clip,true);
			}else{
				// When the source is idle and clips are waiting, the new clip is appended and the
				// oldest one is played, which keeps arrival order.
				if(addToQueue){
					queue.Add (clip);
				}
				playClip(queue[0],true);
				queue.RemoveAt(0);
			}
		} else if (addToQueue) {
			queue.Add (clip);
		}
		
	}

	public  void playClip(AudioClip clip, bool flashMesage) {
		audio.clip = clip;
		audio.Play();
		if (flashMesage) {
			FlashMessage (clip);
		}
	}
	
	public void playRandomClip (AudioClip[] clips, bool flashMesage) {
		int index = Random.Range(0, clips.Length * 10000) % clips.Length;
		playClip(clips[index],flashMesage);
	}

	private void FlashMessage (AudioClip clip)
	{
		if (gameController.getActiveTeam () != null) {
			string userName = gameController.getActiveTeam ().userName;
			gameController.SetMessage (clip.name.Replace ("_", " ").Replace ("player", userName), clip.length + 1);
		}

	}


	public bool hasAudioFilePlayingCompleted() {
		return !audio.isPlaying;
	}
}
