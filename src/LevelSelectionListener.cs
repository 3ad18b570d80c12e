/*
 * Runs the level-selection screen. Each frame it reads touches on Android or the mouse elsewhere,
 * spins levelSelectionObject's rigidbody while the player drags, and treats a press and release on
 * the same LevelObject-tagged collider as a tap. A tap goes to LevelObjectClicked. It checks the
 * saved UnlockedLevels count, stores the chosen level in PlayerPrefs and Constants, plays swipe
 * and calls InitializeMission, which swaps this screen for the loading prefab. The Back and Next
 * buttons carry the same script, and their OnClick picks an action from the object's name. The
 * static inputFrame keeps the copies from reading one frame's input twice.
 */
using System;
using UnityEngine;

public class LevelSelectionListener : MonoBehaviour {

	public static Transform highlighter;
	/// <summary>
	/// Played when an unlocked level is accepted, just before the selection screen is destroyed.
	/// </summary>
	public AudioSource swipe;
	/// <summary>
	/// Needs a Rigidbody; drag input adds impulse torque around its local up axis to spin the level
	/// carousel.
	/// </summary>
	public Transform levelSelectionObject;
	/// <summary>
	/// True from the mouse-down frame to the mouse-up frame, whether or not the press hit a level;
	/// while true, horizontal mouse movement spins the selector.
	/// </summary>
	private bool mousePress;
	/// <summary>
	/// Mouse position saved at the end of every ForMouse call, so the next call can take a
	/// one-frame horizontal delta; it starts at (0,0).
	/// </summary>
	private Vector2 previousMousePosition;
	/// <summary>
	/// Name of the level object under the current press; empty means the press began on no level,
	/// and no release can then match.
	/// </summary>
	private string selectedName;
	// The frame whose input has been read; Back and Next both carry this script.
	private static int inputFrame = -1;

	// Use this for initialization
	private void Start () {
		mousePress = false;
		previousMousePosition = new Vector2 ();
		selectedName = string.Empty;
		// A saved value of 0 means no level has been stored yet.
		Constants.selectedLevel = PlayerPrefs.GetInt("CurrentLevel",0);

		// On first run the saved level is 0, so level 1 is written and selected; later code
		// indexes per-level arrays with CurrentLevel - 1 and needs at least 1.
		if(PlayerPrefs.GetInt("CurrentLevel",0) == 0)
		{
			PlayerPrefs.SetInt("CurrentLevel",1);
			Constants.selectedLevel = 1;
		}
	
	}

	// FixedUpdate is called once per frame or fixed frame rate
	private void FixedUpdate () {
	}

	// Update is called once per frame
	private void Update () {

		// The first listener to update reads the frame's input, so a drag spins the selector once
		// and a release starts a level once.
		if(inputFrame == Time.frameCount)
			return;
		inputFrame = Time.frameCount;

		// Only Android reads touches; every other platform reads the mouse.
		if(Application.platform == RuntimePlatform.Android)
		   ForMobile ();
		else
			ForMouse ();
	}

	#region ObjectClicked
	/// <summary>
	/// Runs when the object carrying this copy is clicked; its own name picks the action, and any
	/// other name does nothing.
	/// </summary>
	private void OnClick()
	{
		switch (gameObject.name) {

		case "BackButton":
			InitializeMenu();
			break;
		case "NextButton":
			InitializeMission();
			break;
		}
	}

	/// <summary>
	/// Leaves the selection screen for gameplay. Constants.scenetoload is set before the Loading
	/// prefab is created, because Loading's Start reads it to choose the scene to load.
	/// </summary>
	private void InitializeMission()
	{
		// If no object carries the LevelSelection tag, the lookup returns null and reading
		// .gameObject throws, so the remaining steps do not run.
		Destroy (GameObject.FindGameObjectWithTag ("LevelSelection").gameObject);
		Resources.UnloadUnusedAssets();
		Constants.scenetoload = 1;
		Instantiate(Resources.Load("Menu/Loading"));
	}

	/// <summary>
	/// Replaces the selection screen with the main menu prefab; no level choice is saved.
	/// </summary>
	private void InitializeMenu()
	{
		Destroy (GameObject.FindGameObjectWithTag ("LevelSelection").gameObject);
		Instantiate (Resources.Load ("Menu/MainMenu"));
	}
	#endregion

	#region ForMobile
	/// <summary>
	/// Handles every active touch on its own by phase: Began records the level under the finger,
	/// Ended launches it only if the finger lifts over that same level, and Moved spins the
	/// selector.
	/// </summary>
	private void ForMobile()
	{
		for (int i = 0; i < Input.touchCount; i++) 
		{
			if(Input.GetTouch(i).phase == TouchPhase.Began)
			{
				// The touch point becomes a camera ray, and the raycast reaches up to 100 units.
				Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.GetTouch(i).position.x,Input.GetTouch(i).position.y,0));
				
				RaycastHit hit;
				
				// Contains matches any tag that includes "LevelObject", not only that exact tag.
				if (Physics.Raycast (ray, out hit, 100) && hit.transform.tag.Contains("LevelObject"))
				{
					selectedName = hit.transform.name;
				}
			}
			
			if(Input.GetTouch(i).phase == TouchPhase.Ended)
			{
				Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.GetTouch(i).position.x,Input.GetTouch(i).position.y,0));
				
				RaycastHit hit;
				
				// Sliding off the pressed level before lifting cancels the tap, because the names
				// must match.
				if (Physics.Raycast (ray, out hit, 100) && hit.transform.tag.Contains("LevelObject") && selectedName == hit.transform.name)
				{
					LevelObjectClicked(hit.transform.name);
				}
				// The press ends here, so a later press elsewhere cannot release onto this level.
				selectedName = string.Empty;
			}
			
			if(Input.GetTouch(i).phase == TouchPhase.Moved)
			{
				// Torque is -up × deltaX × 15 × deltaTime. For example, a 20-pixel move right at
				// deltaTime 0.02 gives 20 × 15 × 0.02 = 6, applied along -up, so the spin follows
				// the finger.
				levelSelectionObject.GetComponent<Rigidbody>().AddRelativeTorque((-Vector3.up) * Input.GetTouch(i).deltaPosition.x * 15f *  Time.deltaTime,ForceMode.Impulse);
			}
		}
	}
	#endregion

	#region ForMouse
	/// <summary>
	/// Mirrors ForMobile with the left mouse button. A press records the level under the cursor, a
	/// release over that same level launches it, and movement while held spins the selector.
	/// </summary>
	private void ForMouse()
	{
		// mousePress becomes true even when the press misses every level, so a drag from anywhere
		// spins the selector.
		if(Input.GetMouseButtonDown(0))
		{
			mousePress = true;
			Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0));
			
			RaycastHit hit;
			
			if (Physics.Raycast (ray, out hit, 100) && hit.transform.tag.Contains("LevelObject"))
			{
				selectedName = hit.transform.name;
			}
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			mousePress = false;
			Ray ray = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0));
			
			RaycastHit hit;
			
			// As with touch, the release counts only over the same level the press began on.
			if (Physics.Raycast (ray, out hit, 100) && hit.transform.tag.Contains("LevelObject") && selectedName == hit.transform.name)
			{
				LevelObjectClicked(hit.transform.name);
			}
			// Cleared whether or not a level was launched, so the next release needs a fresh
			// press.
			selectedName = string.Empty;
		}
		
		if(mousePress)
		{
			// Torque is up × (previous x - current x) × deltaTime, with no ×15 factor, so the
			// mouse turns the selector less per pixel than touch. For example, a 30-pixel move
			// right at 0.02 gives -0.6 along up, the same direction as touch.
			levelSelectionObject.GetComponent<Rigidbody>().AddRelativeTorque(Vector3.up * (previousMousePosition.x - Input.mousePosition.x) *  Time.deltaTime,ForceMode.Impulse);
		}
		
		// Updated even with the button up, so the first frame of a drag uses only that frame's
		// movement.
		previousMousePosition = Input.mousePosition;
	}
	#endregion

	/// <summary>
	/// The name is the hit object's name, and only "1" to "40" match. Each case repeats the same
	/// steps: an unlock check, saving CurrentLevel, setting Constants.selectedLevel, the swipe
	/// sound, then InitializeMission. A locked level, or any other name, leaves everything
	/// unchanged.
	/// </summary>
	private void LevelObjectClicked(string name)
	{
		switch(name)
		{
		case "1":
			// Level n can be chosen when UnlockedLevels + 2 > n. With 0 unlocked, only level 1
			// is open; with 3 unlocked, levels 1 to 4 are open.
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 1)
			{
				// CurrentLevel must be saved before the mission starts; MyCarControl reads it to
				// pick the level's time limit.
				PlayerPrefs.SetInt("CurrentLevel",1);
				// Parsing the name gives the same number that was just saved.
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "2":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 2)
			{
				PlayerPrefs.SetInt("CurrentLevel",2);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "3":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 3)
			{
				PlayerPrefs.SetInt("CurrentLevel",3);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "4":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 4)
			{
				PlayerPrefs.SetInt("CurrentLevel",4);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "5":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 5)
			{
				PlayerPrefs.SetInt("CurrentLevel",5);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "6":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 6)
			{
				PlayerPrefs.SetInt("CurrentLevel",6);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "7":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 7)
			{
				PlayerPrefs.SetInt("CurrentLevel",7);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "8":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 8)
			{
				PlayerPrefs.SetInt("CurrentLevel",8);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "9":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 9)
			{
				PlayerPrefs.SetInt("CurrentLevel",9);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "10":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 10)
			{
				PlayerPrefs.SetInt("CurrentLevel",10);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "11":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 11)
			{
				PlayerPrefs.SetInt("CurrentLevel",11);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "12":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 12)
			{
				PlayerPrefs.SetInt("CurrentLevel",12);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "13":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 13)
			{
				PlayerPrefs.SetInt("CurrentLevel",13);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "14":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 14)
			{
				PlayerPrefs.SetInt("CurrentLevel",14);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "15":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 15)
			{
				PlayerPrefs.SetInt("CurrentLevel",15);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "16":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 16)
			{
				PlayerPrefs.SetInt("CurrentLevel",16);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "17":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 17)
			{
				PlayerPrefs.SetInt("CurrentLevel",17);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "18":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 18)
			{
				PlayerPrefs.SetInt("CurrentLevel",18);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "19":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 19)
			{
				PlayerPrefs.SetInt("CurrentLevel",19);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "20":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 20)
			{
				PlayerPrefs.SetInt("CurrentLevel",20);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "21":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 21)
			{
				PlayerPrefs.SetInt("CurrentLevel",21);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "22":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 22)
			{
				PlayerPrefs.SetInt("CurrentLevel",22);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "23":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 23)
			{
				PlayerPrefs.SetInt("CurrentLevel",23);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "24":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 24)
			{
				PlayerPrefs.SetInt("CurrentLevel",24);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "25":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 25)
			{
				PlayerPrefs.SetInt("CurrentLevel",25);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "26":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 26)
			{
				PlayerPrefs.SetInt("CurrentLevel",26);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "27":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 27)
			{
				PlayerPrefs.SetInt("CurrentLevel",27);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "28":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 28)
			{
				PlayerPrefs.SetInt("CurrentLevel",28);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "29":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 29)
			{
				PlayerPrefs.SetInt("CurrentLevel",29);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "30":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 30)
			{
				PlayerPrefs.SetInt("CurrentLevel",30);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "31":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 31)
			{
				PlayerPrefs.SetInt("CurrentLevel",31);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "32":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 32)
			{
				PlayerPrefs.SetInt("CurrentLevel",32);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "33":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 33)
			{
				PlayerPrefs.SetInt("CurrentLevel",33);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "34":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 34)
			{
				PlayerPrefs.SetInt("CurrentLevel",34);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "35":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 35)
			{
				PlayerPrefs.SetInt("CurrentLevel",35);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "36":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 36)
			{
				PlayerPrefs.SetInt("CurrentLevel",36);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "37":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 37)
			{
				PlayerPrefs.SetInt("CurrentLevel",37);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "38":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 38)
			{
				PlayerPrefs.SetInt("CurrentLevel",38);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "39":
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 39)
			{
				PlayerPrefs.SetInt("CurrentLevel",39);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
			
		case "40":
			// The last level opens once UnlockedLevels reaches 39, since 39 + 2 = 41 > 40.
			if(PlayerPrefs.GetInt("UnlockedLevels",0) + 2 > 40)
			{
				PlayerPrefs.SetInt("CurrentLevel",40);
				Constants.selectedLevel = int.Parse(name);
				swipe.Play ();
				InitializeMission();
				
			}
			break;
		}
		
	}
}
