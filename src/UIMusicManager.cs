/*
 * Plays one-shot UI sounds through sourceSound and keeps a global mute that is saved in
 * PlayerPrefs under musicMute.
 */
using UnityEngine;

public class UIMusicManager : MonoBehaviour
{
	public AudioSource sourceSound;

	public AudioClip soundButton, popUpSound, buyMoney, buyItem, energyRestore, noMoney;

	public SwipeSpriteButton soundIcon;

	private bool isMusicOn = true;

	void Start()
	{
		// Only a saved mute is applied, since the unmuted state is the default.
		if (PlayerPrefs.GetInt("musicMute", 0) == 1)	
			Mute(true);
	}

	public void Mute(bool muteOn)
	{
		// Pausing the AudioListener silences all game audio, not just this source.
		AudioListener.pause = muteOn;
		soundIcon.Change(muteOn);
		PlayerPrefs.SetInt("musicMute", muteOn ? 1 : 0);
		isMusicOn = !muteOn;
	}

	public void MuteWithButton()
	{
		// Passing the current on state toggles it: on becomes muted and off becomes unmuted.
		Mute(isMusicOn);
	}

	public void SoundButtonClick()
	{
		sourceSound.PlayOneShot(soundButton);
	}

	public void PopUpSound()
	{
		sourceSound.PlayOneShot(popUpSound);
	}

	public void BuyMoney()
	{
		sourceSound.PlayOneShot(buyMoney);
	}

	public void BuyItem()
	{
		sourceSound.PlayOneShot(buyItem);
	}

	public void EnergyRestore()
	{
		sourceSound.PlayOneShot(energyRestore);
	}

	public void NoMoney()
	{
		sourceSound.PlayOneShot(noMoney);
	}
}
