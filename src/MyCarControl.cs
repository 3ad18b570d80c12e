/*
 * Runs one level's rules for the player's car. Start resets the shared Constants and loads the
 * time limit for the saved level, and Update counts that time down and rights a slow car. Triggers
 * and collisions detect parking, water, obstacles and checkpoints. Every failure sets isGameOver
 * and gameOverReason, stops the camera and calls GameOver a second later, which shows the fail
 * menu after another second. Sounds go by SendMessage to a component on the same object, such as
 * SoundManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MyCarControl : MonoBehaviour {

	public float respawnCounter;
	public GameObject parkingProgress;
	public float respawnWait = 3;
	private float progressFactor = 0;
	public AudioSource checkPointSound;
	private GameObject spark;
	private GameObject[] parkingLots;
	private UILabel checkPointLabel;
	public GameObject WaterSplash;

	// Use this for initialization
	void Start () {
		parkingLots = new GameObject[2];
		parkingProgress.SetActive (false);
		spark = Resources.Load ("Spark") as GameObject;
		Constants.totalParkings = 0;
		Constants.isGameOver = false;
		Constants.isParkingComplete = false;
		// Level n uses index n - 1, so CurrentLevel must be at least 1; a saved 0 would give index
		// -1.
		Constants.timeLeft = Constants.timePerLevel[PlayerPrefs.GetInt("CurrentLevel",0) - 1];
	}

	// Update is called once per frame
	void Update () {

		Respawn ();

		// The level's time counts down while the game runs; at 0 the game ends as a time out.
		if (!Constants.isGameOver && !Constants.isParkingComplete) {
			Constants.timeLeft -= Time.deltaTime;
			if (Constants.timeLeft <= 0) {
				GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StopCamera");
				Constants.isGameOver = true;
				// Reason 0 marks a time out and 1 a crash or a fall into water; the fail menu uses
				// it to choose which message to hide.
				Constants.gameOverReason = 0;
				Invoke("GameOver",1);
			}
		}
	}

	private void OnTriggerStay(Collider collider)
	{
		if (collider.gameObject.name.Contains("ParkingLot") && Constants.isParkingComplete == false) {
			if(parkingProgress.activeSelf == false)
			{
				parkingProgress.SetActive(true);
			}

			// Progress is (10 - (distance - 1.6)) × 10, then clamped to 1..100. A distance of 1.6
			// gives 100, 2.0 gives 96 and 2.1 gives exactly 95. Completion needs more than 95, so
			// the car must sit within 2.1 units of the lot and move slower than 5.
			progressFactor = ((10 - (Vector3.Distance(transform.position, collider.transform.position) - 1.6f)) * 10);

			progressFactor= Mathf.Clamp(progressFactor,1,100);

			parkingProgress.transform.GetComponentInChildren<Slider>().value = (int)progressFactor;

			if(GetComponent<Rigidbody>().velocity.magnitude < 5)
			{
				if(progressFactor > 95)
				{
					ParkingComplete();
				}
			}
		}

		// Objects tagged lights are hidden and removed as soon as the car touches them.
		if (collider.gameObject.tag == "lights") {
			collider.gameObject.SetActive(false);
			Destroy(collider.gameObject);
		}
		// Entering water ends the game with reason 1 and spawns a splash at the car.
		if (collider.gameObject.tag == "Sea" && !Constants.isParkingComplete && !Constants.isGameOver) {
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StopCamera");
			Constants.isGameOver = true;
			Constants.gameOverReason = 1;
			Instantiate(WaterSplash, transform.position, Quaternion.identity);
			Invoke("GameOver",1);
		}
	}
	
	private void OnTriggerExit(Collider collider)
	{
		
		if (collider.gameObject.name.Contains("ParkingLot")  && Constants.isParkingComplete == false) {
			parkingProgress.SetActive (false);
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		// Anything but the ground makes a spark at the first contact point and a crash sound.
		if (collision.gameObject.tag != "Ground" && !Constants.isGameOver){
			Instantiate (spark, collision.contacts [0].point, Quaternion.identity);
			SendMessage ("PlayCollisionAudio");
		}

		if (collision.gameObject.tag == "Hurdle" && !Constants.isParkingComplete && !Constants.isGameOver) {
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StopCamera");
			Constants.isGameOver = true;
			Constants.gameOverReason = 1;
			Invoke("GameOver",1);
		}
	}

	private void ParkingComplete()
	{
		GetComponent<Rigidbody> ().isKinematic = true;
		Instantiate (Resources.Load ("Menu/LevelClearMenu"));
		Constants.isParkingComplete = true;
		SendMessage ("PlayWinningAudio");
	}

	private void GameOver()
	{
		GetComponent<Rigidbody> ().isKinematic = true;
		Constants.isGameOver = true;
		SendMessage ("PlayFailAudio");
		Invoke ("LoadFailMenu", 1);
	}
	private void LoadFailMenu()
	{
		Instantiate (Resources.Load ("Menu/LevelFailedMenu"));
	}

	private void Respawn()
	{
		// The counter grows only while speed is under 2 and is not reset when the car speeds up,
		// so slow spells add up. At respawnWait seconds the roll is set to 0, which uprights the
		// car and keeps its pitch and heading.
		if(GetComponent<Rigidbody>().velocity.magnitude < 2)
		{
			respawnCounter += Time.deltaTime;
			if(respawnCounter >= respawnWait)
			{
				respawnCounter = 0;
				transform.localEulerAngles = new Vector3(transform.eulerAngles.x , transform.eulerAngles.y , 0);
			}
		}
	}
	
	/// <summary>
	/// Each checkpoint plays a sound and is then destroyed, so it fires only once.
	/// </summary>
	private void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.tag == "CheckPoint") {
			checkPointSound.Play();

			Destroy (collider.gameObject);
		}
	}
}
