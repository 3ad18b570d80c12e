using System.Linq;

/// <summary>
/// The game's shared state, read and written by the menus, the car and the rating screen.
/// </summary>
public static class Constants {

	public static int selectedLevel;
	// The build index of the scene that the Loading prefab loads.
	public static int scenetoload;
	public static int totalParkings;
	// 0 time out, 1 accident.
	public static int gameOverReason;
	public static bool isParkingComplete;
	public static bool isGameOver;
	// The time left in the level, in seconds.
	public static float timeLeft;
	// The time in seconds for each of the 40 levels; level n uses index n - 1.
	public static float[] timePerLevel = Enumerable.Repeat(60f, 40).ToArray();
	public static int[] starsPerLevel = new int[40];
}
