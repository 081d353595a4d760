/*
 * Plays one of four pet voice clips from the AudioSource on this object, picked from an emoji flag
 * or an animation clip name, with DonkuVoice.TOTAL meaning no voice. It follows the global
 * sound-effect switch: it subscribes in Awake, unsubscribes in OnDestroy and stops playback when
 * effects are turned off.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class DonkuVoiceMgr : MonoBehaviour {
	private AudioSource _audioSource;
	[SerializeField] private AudioClip[] clip = new AudioClip[4];
	private McPetDef.DonkuVoice _currentVoice = McPetDef.DonkuVoice.TOTAL;


	void Awake(){
		_audioSource = GetComponent<AudioSource> ();
		// A spatialBlend of 1 makes the voice fully 3D, so its loudness depends on distance to the
		// listener.
		_audioSource.spatialBlend = 1.0f;

		McAppController.instance.SEManager.onSeStateChanged += OnSeStateChange;
	}

	void OnDestroy() {
		McAppController.instance.SEManager.onSeStateChanged -= OnSeStateChange;
	}

	private void OnSeStateChange(bool enable)
	{
		if (!enable)
		{
			StopVoice();
		}
	}
	/// <summary>
	/// Only annoy, blink, sad, boring and normal map to a voice; any other flag returns without
	/// playing.
	/// </summary>
	public void PlayVoiceByEmoji(McPetDef.DonkuEmojiFlag flag) {
		McPetDef.DonkuVoice voice = McPetDef.DonkuVoice.TOTAL;
		if (flag == McPetDef.DonkuEmojiFlag.kEmoji_annoy) {
			voice = McPetDef.DonkuVoice.ANGRY;
		}
		else if (flag == McPetDef.DonkuEmojiFlag.kEmoji_Blink) {
			voice = McPetDef.DonkuVoice.JOYFUL;
		}
		else if (flag == McPetDef.DonkuEmojiFlag.kEmoji_sad || flag == McPetDef.DonkuEmojiFlag.kEmoji_boring) {
			voice = McPetDef.DonkuVoice.SAD;
		}
		else if (flag == McPetDef.DonkuEmojiFlag.kEmoji_normal) {
			voice = McPetDef.DonkuVoice.CASUAL;
		}
		else {
			return;
		}
		PlayVoice (voice);
	}
	public void PlayVoiceByAnimation(string clipName) {
		McPetDef.DonkuVoice voice = Animation2Voice (clipName);
		if (voice == McPetDef.DonkuVoice.TOTAL) {
			return;
		}
		PlayVoice (voice);
	}
	private McPetDef.DonkuVoice Animation2Voice(string clipName) {
		if (Compare.In (clipName, "face happy loop", "happy turn around", "dance loop", "doll loop", "football", "bricks push")) {
			return McPetDef.DonkuVoice.JOYFUL;
		}
		if (Compare.In (clipName, "face grumpy loop")) {
			return McPetDef.DonkuVoice.ANGRY;
		}
		if (Compare.In (clipName, "sick_sad_tired", "inject vaccine")) {
			return McPetDef.DonkuVoice.SAD;
		}
		return McPetDef.DonkuVoice.TOTAL;
	}
	/// <summary>
	/// Yields to a voice still playing and to disabled effects. Repeating the last voice only goes
	/// ahead when Random.value is at least 0.9, about one call in ten; the enum value is used
	/// directly as the index into clip.
	/// </summary>
	public void PlayVoice(McPetDef.DonkuVoice voiceIdx){
		if (_audioSource == null) {
			return;
		}

		if (!McAppController.instance.SEManager.IsEnabled || _audioSource.isPlaying) {
			return;
		}
		if (_currentVoice == voiceIdx) {
			float f = UnityEngine.Random.value;
			if (f < 0.9f) {
				return;
			}
		}
		_currentVoice = voiceIdx;
		_audioSource.clip = clip[(int)voiceIdx];
		_audioSource.Play();
	}
	public void StopVoice() {
		if (_audioSource == null) {
			return;
		}
		_audioSource.Stop ();
	}
}
