using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Common.Cryptography;

/// <summary>
/// The start of the headless player. Unity starts a game by loading scene 0 of its build settings; here the
/// start takes the settings, registers the game's scenes with the stand-in engine (GameScenes), loads scene 0
/// and runs the console of the headless player on standard input.
/// Settings (command line first, then the environment):
///   --master URL   or GAME_MASTER_URL: the master server's base URL ("ms.php" is appended), default
///                  http://127.0.0.1:8080/ (the server stand-in's default HTTP port).
///   --data DIR     or GAME_DATA_PATH: the folder of PlayerPrefs and persistentDataPath.
///   --debug        or GAME_DEBUG=1: a development build (Debug.isDebugBuild), which shows the debug screens.
///   --editor DIR   or GAME_EDITOR_PATH: the editor's project folder; the Base scene then carries the editor
///                  tools (DebugScenes) and Application.dataPath is DIR/Assets, as in the editor.
///   --seed N       the seed of UnityEngine.Random and of the computer's AI: the game's first draws (e.g. the
///                  computer's chat persona, whether it weighs its powers) repeat from run to run; later ones also
///                  follow the timing of network answers.
/// </summary>
public static class GameStart
{
	/// <summary>
	/// The master-server URL used when no setting gives one: the server stand-in on this machine.
	/// </summary>
	public const string m_defaultMasterURL = "http://127.0.0.1:8080/";

	public static int Main(string[] args)
	{
		string master = Environment.GetEnvironmentVariable("GAME_MASTER_URL");
		string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		Debug.SetDebugBuild(Array.IndexOf(args, "--debug") >= 0 || Environment.GetEnvironmentVariable("GAME_DEBUG") == "1");
		DebugScenes.m_editorPath = Environment.GetEnvironmentVariable("GAME_EDITOR_PATH");
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--master") master = args[++i];
			else if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--editor") DebugScenes.m_editorPath = args[++i];
			else if (args[i] == "--seed")
			{
				int seed = int.Parse(args[++i]);
				UnityEngine.Random.InitState(seed);
				ComputerAI.m_randControlPlayerComputer = new Troschuetz.Random.StandardGenerator(seed);
			}
		}
		Configure(master, data);
		GameScenes.Register();
		SceneManager.LoadScene(g_Globals.m_sceneSplash);
		HeadlessConsole.Run(System.Console.In, System.Console.Out);
		EngineLoop.Quit();
		return 0;
	}

	/// <summary>
	/// Hands the settings to the game: the master-server URL in the encrypted form that
	/// GetMasterServerAddress reads, and the folder of the player's data.
	/// </summary>
	public static void Configure(string masterURL, string dataPath)
	{
		if (string.IsNullOrEmpty(masterURL))
		{
			masterURL = m_defaultMasterURL;
		}
		if (!masterURL.EndsWith("/"))
		{
			masterURL += "/";
		}
		GetMasterServerAddress.m_masterServerURL = AES.Encrypt(masterURL, GetMasterServerAddress.m_masterServerAddressInfo, false);
		if (!string.IsNullOrEmpty(dataPath))
		{
			Directory.CreateDirectory(dataPath);
			Application.SetPersistentDataPath(dataPath);
		}
	}
}
