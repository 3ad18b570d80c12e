/*
 * Shows the loading screen. Start begins an async load of the scene at Constants.scenetoload, and
 * Update spins the icon and shows the load progress as a bar fill and a percentage.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {

	public Transform loadingIconCircle;
	public UISprite loadingBar;
	public UILabel loadingProgress;
	AsyncOperation async; 

	// Use this for initialization
	private void Start () {
		// The coroutine runs up to its first yield at once, so async is set before the first
		// Update reads it.
		StartCoroutine ("LoadLevel");
	}

	// Update is called once per frame
	private void Update () {
		loadingIconCircle.Rotate (0, 0, -1);
		loadingBar.fillAmount = async.progress;
		// N0 rounds to a whole number, so a progress of 0.456 shows "46%".
		loadingProgress.text = string.Format("{0:N0}%", (async.progress * 100));
	}

	IEnumerator LoadLevel (){
		
		async = Application.LoadLevelAsync (Constants.scenetoload); 
		
		yield return async; 

	}
}
