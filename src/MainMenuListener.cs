/*
 * Every main-menu button carries this script, and OnClick picks its action from the object's name.
 * PlayerPrefs key MusicStatus holds 1 for muted and 0 or unset for sound on. ChangeSoundStatus
 * flips it, sets AudioListener.volume and swaps the button sprites, while Awake on the music
 * button restores the saved state.
 */
using UnityEngine;

public class MainMenuListener : MonoBehaviour {
	
	// Use this for initialization
	private void Awake()
	{
		// Only the music button restores the sound state. Volume is set to 1 first, so sound stays
		// on unless the saved status is 1.
		if(gameObject.name == "MusicButton")
		{
			AudioListener.volume = 1;
			if(PlayerPrefs.GetInt("MusicStatus",0) == 1)
				CheckForSound();
		}
	}

	// Update is called once per frame
	private void Update () {
	
	}

	private void OnClick()
	{
		switch(gameObject.name)
		{
			// Replaces the main menu with the level-selection prefab.
			case "PlayButton":
				Destroy(GameObject.FindGameObjectWithTag("MainMenu").gameObject);
				Instantiate(Resources.Load("Menu/LevelSelection"));	
			break;

			// Opens the game's store page.
			case "RateUsButton":
				Application.OpenURL("market://details?id=com.example.parkinggame");
		    break;

			case "MoreAppsButton":
				Application.OpenURL("market://search?q=pub:Sample+Studio");
			break;

		    case "MusicButton":
				ChangeSoundStatus();
			break;

			case "PrivacyButton":
				PrivacyPolicy();
			break;
		}
	}

	public void PrivacyPolicy(){
		Application.OpenURL("http://studio.example/privacy.html");
	}

	private void CheckForSound()
	{
		AudioListener.volume = 0;
		gameObject.GetComponentInChildren<UISprite>().spriteName = "soundoff";
		gameObject.GetComponent<UIButton>().normalSprite = "soundoff";
		gameObject.GetComponent<UIButton>().hoverSprite = "soundoff";
		gameObject.GetComponent<UIButton>().pressedSprite = "soundoff";
	}

	/// <summary>
	/// Flips the state: a saved 1 (muted) turns sound on and stores 0; otherwise it mutes and
	/// stores 1. An unset key reads 0, so the first press mutes.
	/// </summary>
	private void ChangeSoundStatus()
	{
		if(PlayerPrefs.GetInt("MusicStatus",0) == 1)
		{
				AudioListener.volume = 1;
				gameObject.GetComponentInChildren<UISprite>().spriteName = "soundon";
				gameObject.GetComponent<UIButton>().normalSprite = "soundon";
				gameObject.GetComponent<UIButton>().hoverSprite = "soundon";
				gameObject.GetComponent<UIButton>().pressedSprite = "soundon";
				PlayerPrefs.SetInt("MusicStatus",0);
		}
		else
		{
				AudioListener.volume = 0;
				gameObject.GetComponentInChildren<UISprite>().spriteName = "soundoff";
				gameObject.GetComponent<UIButton>().normalSprite = "soundoff";
				gameObject.GetComponent<UIButton>().hoverSprite = "soundoff";
				gameObject.GetComponent<UIButton>().pressedSprite = "soundoff";
				PlayerPrefs.SetInt("MusicStatus",1);
		}
	}
}
