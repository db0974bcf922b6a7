/*
 * Keeps one GameData of running totals and settings in memory and moves it whole to and from
 * gamedata.xml in the persistent data path with XmlSerializer: Load swaps in what the file holds,
 * and Save rewrites the file from scratch.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

[System.Serializable]
public class GameData {
	public int totalScore, totalAnimals, totalAngry;
	public bool sound = true, tutorialShown, jetBought;
}

public static class DataManager {
	public static GameData gameData = new GameData ();

	static string DataPath ()
	{
		return Path.Combine (Application.persistentDataPath, "gamedata.xml");
	}
	public static void Load ()
	{
		// A new player gets a new GameData.
		if (!File.Exists (DataPath ())) {
			gameData = new GameData ();
			return;
		}
		using (FileStream file = File.OpenRead (DataPath ()))
			gameData = (GameData)new XmlSerializer (typeof (GameData)).Deserialize (file);
	}
	public static void Save ()
	{
		using (FileStream file = File.Create (DataPath ()))
			new XmlSerializer (typeof (GameData)).Serialize (file, gameData);
	}
}
