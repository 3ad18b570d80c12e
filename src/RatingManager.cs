using System;
using UnityEngine;

/// <summary>
/// Sets and saves the star count for the current level on the clear or fail menu.
/// </summary>
public class RatingManager : MonoBehaviour {

	public GameObject[] stars;
	private float finishTimePercentage;

	// Use this for initialization
	private void Start () {
		int level = PlayerPrefs.GetInt("CurrentLevel",0) ;

		if(gameObject.name.Contains("LevelClearMenu"))
		{
			// Reads the remaining time as a percent of the level's time; for example, 70 out of 100
			// left gives 70, which earns 3 stars. Level n uses index n - 1.
			finishTimePercentage = (Constants.timeLeft / Constants.timePerLevel[PlayerPrefs.GetInt("CurrentLevel",0) - 1 ]) * 100;
			if(finishTimePercentage > 60)
			{
				Constants.starsPerLevel[level - 1] = 3;
			}
			else if(finishTimePercentage > 50)
			{
				Constants.starsPerLevel[level - 1] = 2;
			}
			else if(finishTimePercentage > 40)
			{
				Constants.starsPerLevel[level - 1] = 1;
			}
			else
			{
				// Any completion earns at least one star.
				Constants.starsPerLevel[level - 1] = 1;
			}

			// A cleared level counts as unlocked, which opens the next one.
			if(PlayerPrefs.GetInt("UnlockedLevels",0) < level)
				PlayerPrefs.SetInt("UnlockedLevels",level);

			if(Constants.starsPerLevel[level - 1] > 0) stars[0].gameObject.SetActive(true);
			if(Constants.starsPerLevel[level - 1] > 1) stars[1].gameObject.SetActive(true);
			if(Constants.starsPerLevel[level - 1] > 2) stars[2].gameObject.SetActive(true);
		}
		else
		{
			// A failed level sets its stars back to 0 before saving.
			Constants.starsPerLevel[level - 1] = 0;

			if(Constants.gameOverReason == 0)
				GameObject.FindGameObjectWithTag("Accident").SetActive(false);
			else if (Constants.gameOverReason == 1)
				GameObject.FindGameObjectWithTag("TimeOut").SetActive(false);
		    }

		// The whole stars array is saved on both the clear and the fail path.
		MyPlayerPrefs.SaveIntArray("starsPerLevel",Constants.starsPerLevel);
	}
}
