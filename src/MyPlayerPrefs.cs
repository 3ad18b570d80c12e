using UnityEngine;

/// <summary>
/// Saves arrays in PlayerPrefs, which holds only single values.
/// </summary>
public static class MyPlayerPrefs {

	/// <summary>
	/// Saves the whole array under the key, its values joined by commas.
	/// </summary>
	public static void SaveIntArray (string key, int[] values) {
		PlayerPrefs.SetString(key, string.Join(",", values));
	}
}
