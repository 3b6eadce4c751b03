/*
 * Plays one-shot sound effects at the main camera's position and lets the Menu key turn them on or
 * off. The choice is stored in PlayerPrefs under "soundOn", so it is kept across restarts.
 */
using UnityEngine;
using System;

public class AudioPlayer : MonoBehaviour {
	public static int nbSamples;
	public GameObject mainCamera;
	public AudioClip[] pile = new AudioClip[nbSamples];
	public AudioClip breakPile = new AudioClip();
	public AudioClip tiltPile = new AudioClip();
	public GameObject infoTxt;
	private bool soundOn = true;
	private bool menuPressed = false;

	void Start() {
		soundOn = PlayerPrefs.GetInt("soundOn", 1) == 1;
	}

	void Update() {
		if(Input.GetKey(KeyCode.Menu)) {
			// menuPressed stays set while the key is held, so one press flips the setting once
			// rather than on every frame.
			if(!menuPressed) {
				menuPressed = true;
				this.soundOn = !soundOn;
				PlayerPrefs.SetInt("soundOn", soundOn ? 1 : 0);
				infoTxt.GetComponent<InfoTxt>().setNextTxt(soundOn ? "sound on" : "sound off");
			}
		}
		else {
			menuPressed = false;
		}
	}

	public void playPile() {
		// The floor of value times Length picks a random clip, e.g. 0.6 with four clips gives
		// index 2.
		if(soundOn)
			AudioSource.PlayClipAtPoint(pile[(int)Mathf.Floor(UnityEngine.Random.value * pile.Length)], mainCamera.transform.position);
	}

	public void playBreakPile() {
		if(soundOn)
			AudioSource.PlayClipAtPoint(breakPile, mainCamera.transform.position);
	}

	public void playTiltPile() {
		if(soundOn)
			AudioSource.PlayClipAtPoint(tiltPile, mainCamera.transform.position);
	}
}
