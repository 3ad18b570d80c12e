/*
 * Blinks two lights: Number 1 sets both intensities to 0, Number 2 sets them to 1.5, and
 * coroutines flip Number after 0.2 seconds.
 */
using UnityEngine;
using System.Collections;

public class LightsOn : MonoBehaviour {
		
		public GameObject light1;
		public GameObject light2;
		/// <summary>
		/// Only 1 and 2 drive the lights; any other value stops the blinking.
		/// </summary>
		public float Number = 1;
	// Use this for initialization
	void Start () {
		
		Number = 1;
		light1.GetComponent<Light>().intensity = 0;
		light2.GetComponent<Light>().intensity = 0;

		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Number == 1)
		{
			
			light1.GetComponent<Light>().intensity = 0;
			
			light2.GetComponent<Light>().intensity = 0;
			StartCoroutine(waitforon());
			
		}
		if(Number == 2)
		{
			
			light1.GetComponent<Light>().intensity = 1.5f;
			
			light2.GetComponent<Light>().intensity = 1.5f;
			StartCoroutine(waitforoff());
			
		}
		
	}
	
	
	/// <summary>
	/// After 0.2 seconds, switches to the on state.
	/// </summary>
	IEnumerator waitforon() {
		yield return new WaitForSeconds(0.2f);
		
		
		
		Number = 2;
	}
	
	
	IEnumerator waitforoff() {
		yield return new WaitForSeconds(0.2f);
		
		
		Number = 1;
	}
}
