using System;
using UnityEngine.Audio;

using UnityEngine;

using Platform.Native;

/// <summary>
/// One static instance is loaded lazily and stored as JSON at SavePath; the public fields are the
/// serialized save format.
/// </summary>
[Serializable]
public class GameState
{
	/// <summary>
	/// Decibel range for CalculateLogarithmicVolume: the lowest non-zero volume maps to -60 dB and
	/// the top of the scale to +6 dB.
	/// </summary>
	static readonly Vector2 VOLUMELIMITS = new Vector2(-60f, 6f);
	
	///<summary>
	/// The players level progress.
	/// </summary>
	public int levelProgress;
	///<summary>
	/// The current player level.
	/// </summary>
	public int currentLevel;
	///<summary>
	/// Master audio enable/disable
	///</summary>
	public bool audioEnabled;
	///<summary>
	///Enable/disable music
	///</summary>
	public bool musicEnabled;
	///<summary>
	/// The enable haptic feedback.
	///</summary>
	public bool hapticFeedback;
	///<summary>
	/// set to true if data will be uploaded to a service
	///</summary>
	public bool autoSync;
	///<summary>
	///Serialized settings structure
	/// </summary>
	public Settings settings;
	
	public GameState()
	{
		levelProgress = 0;
		currentLevel = 0;
		musicEnabled = true;
		audioEnabled = true;
		hapticFeedback = true;
		autoSync = true;           
	}
	
	public override string ToString()
	{
		return string.Format("[GameState: {0}]", JsonUtility.ToJson(this));
	}

	private static string SavePath
	{
		get { return FileSystem.SavePath + "/GameState.omj"; }
	}

	private static GameState _gameState = null;

	private static UnityEngine.Audio.AudioMixer mainMix;
	
	/// <summary>
	/// The first read of any static member loads the file here. If no file exists, this also writes
	/// a default save.
	/// </summary>
	private static GameState gameState
	{
		get 
		{
			if (_gameState == null)
			{
				LoadGameState ();
			}
			return _gameState;
		}
		set { _gameState = value; }
	}

	public static GameState GetCurrentGameState()
	{
		return gameState;
	}

	/// <summary>
	/// Only updates memory; the change reaches the file on the next SaveGameState.
	/// </summary>
	public static void ApplySyncedData( GameState.SyncedData syncedData )
	{
		gameState.levelProgress = syncedData.levelProgress;
		gameState.currentLevel = syncedData.currentLevel;
	}

	public static void Initialize( AudioMixer newMix)
	{
		mainMix = newMix;
		// mainMix is set before loading so that LoadGameState can apply the master volume. A state
		// loaded earlier is not reloaded here.
		if (_gameState == null)
		{
			LoadGameState();
		}
		
		UnityDebugger.Debugger.Log("Loaded settings. AntiAliasing in setting: " + gameState.settings.AntiAliasing + "AA is now " + QualitySettings.antiAliasing);
		// A width of zero means the Settings struct came out of the save with default values,
		// which happens for a new save or a file written without settings.
		if( gameState.settings.resolution.width == 0 )
		{
			UnityDebugger.Debugger.Log( "Didn't have any settings saved. Creating them now" );
			gameState.settings.fullScreen = true;
			gameState.settings.resolution.SetFromResolution( Screen.currentResolution );
			gameState.settings.AntiAliasing = 0;
			gameState.settings.vSync = true;
			gameState.settings.musicVolume = 8;
			gameState.settings.sfxVolume = 8;
		}
		
		gameState.settings.Apply();
	}
	
	/// <summary>
	/// Gets the level progress.
	/// </summary>
	/// <value>
	/// The level progress.
	/// </value>
	public static int LevelProgress { get { return gameState.levelProgress; } }
	/// <summary>
	/// Gets the current level.
	/// </summary>
	/// <value>
	/// The current level.
	/// </value>
	public static int CurrentLevel { get { return gameState.currentLevel; } }
	
	public static void ApplySettings()
	{
		gameState.settings.Apply();
	}
	
	/// <summary>
	/// Settings is a struct, so this stores a copy. Later edits to the caller's value take no
	/// effect until they are passed in again.
	/// </summary>
	public static void ApplySettings( GameState.Settings settings )
	{
		// This should really only be called from the options panel
		// when settings have changed. Do a full save just in case.
		gameState.settings = settings;
		settings.Apply();
		GameState.SaveGameState();
	}

	/// <summary>
	/// Returns a copy. Changes to it must be passed back through ApplySettings(settings) to be
	/// kept.
	/// </summary>
	public static GameState.Settings CurrentSettings()
	{
		return gameState.settings;
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="GameState"/> is audio enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if audio enabled; otherwise, <c>false</c>.
	/// </value>
	public static bool AudioEnabled 
	{
		get 
		{ 
			return gameState.audioEnabled; 
		}
		set
		{
			gameState.audioEnabled = value;
			if (mainMix)
			{
				// 0 dB leaves the group at full level and -80 dB makes it effectively silent. The
				// name must match a parameter exposed on the mixer.
				float newvolume = gameState.audioEnabled ? 0 : -80;
				mainMix.SetFloat("MasterVolume", newvolume);
			}
			GameState.SaveGameState ();
		}
	}
	/// <summary>
	/// Gets a value indicating whether this <see cref="GameState"/> is music enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if music enabled; otherwise, <c>false</c>.
	/// </value>
	public static bool MusicEnabled 
	{
		get 
		{ 
			return gameState.musicEnabled; 
		}
		set
		{ 
			gameState.musicEnabled = value; 
			if (mainMix)
			{
				float newvolume =  gameState.musicEnabled ? 0 : -80;
				mainMix.SetFloat( "MusicMasterVolume", newvolume );
			}
			GameState.SaveGameState ();
		}
	}
	
	public static int MusicVolume 
	{
		get { return gameState.settings.musicVolume; }
		set
		{
			gameState.settings.musicVolume = value;
			if (mainMix)
				mainMix.SetFloat( "MusicVolume", CalculateLogarithmicVolume( value ) );
			GameState.SaveGameState ();
		}
	}
	
	public static int SFXVolume 
	{
		get { return gameState.settings.sfxVolume; }
		set
		{
			gameState.settings.sfxVolume = value;
			if (mainMix)
				mainMix.SetFloat( "SFXVolume", CalculateLogarithmicVolume( value ) );
			GameState.SaveGameState ();
		}
	}

	public static bool HapticFeedback
	{
		get { return gameState.hapticFeedback; }
		set
		{
			gameState.hapticFeedback = value; 
			GameState.SaveGameState ();
		}
	}

	public static bool AutoSync
	{
		get { return gameState.autoSync; }
		set
		{
			gameState.autoSync = value; 
			GameState.SaveGameState ();
		}
	}    

	/// <summary>
	/// Indication of level completion.
	/// </summary>
	public static void LevelCompleted()
	{
		int completedLevelNumber = LevelLoader.LevelNumber;
		// Progress only moves forward. Replaying an earlier level neither lowers it nor saves.
		if( completedLevelNumber > gameState.levelProgress )
		{
			gameState.levelProgress = completedLevelNumber;
			SaveGameState();
		}
	}
	
	public static void UnlockAllLevels()
	{
		gameState.levelProgress = 15;
		SaveGameState();
	}

	public static void LevelStarted( int levelNumber )
	{
		// The local save is written before syncing, so the new level is kept even if the sync
		// fails.
		gameState.currentLevel = levelNumber;
		SaveGameState();

		SyncedData data = new SyncedData();
		data.levelProgress = gameState.levelProgress;
		data.currentLevel = gameState.currentLevel;
		// The save is stamped with the current UTC time, which marks when it was written.
		data.ticks = System.DateTime.UtcNow.Ticks;

		GameStateSyncManager.SyncData( data, 
			(syncedData) => {
				Debug.Log("Applying synced data");
				ApplySyncedData( syncedData );
			},
			(error) => {
				Debug.Log("GameState sync failed " + error );
			});
	}
	
	/// <summary>
	/// Load and deserialise game state from persistant storage
	/// Will create new object if no exisiting state
	/// </summary>
	private static void LoadGameState()
	{
		// Starting from a fresh object lets defaults fill in any field missing from the file,
		// because FromJsonOverwrite leaves absent fields untouched.
		gameState = new GameState();
		
		if (File.Exists(SavePath))
		{
			UnityDebugger.Debugger.Log("Loading save game from: " + SavePath);
			string saveData = File.ReadFile(SavePath);
			if( saveData != null )
			{
				// Overwrite to make use of Unitys serialization
				JsonUtility.FromJsonOverwrite(saveData, gameState);
			}
		}
		else
		{
			SaveGameState();
		}
		
		// Null when the state is loaded before Initialize supplies a mixer. In that case the
		// master and music volumes are not set here.
		if (mainMix != null)
		{
			float newvolume = gameState.audioEnabled ? 0 : -80;
			mainMix.SetFloat("MasterVolume", newvolume);
			mainMix.SetFloat("MusicMasterVolume", gameState.musicEnabled ? 0 : -80);
		}
	}
	
	private void OnApplicationQuit()
	{
		GameState.SaveGameState();
	}

	/// <summary>
	/// Serialize and save game state to persistant storage
	/// </summary>
	public static void SaveGameState()
	{
		UnityDebugger.Debugger.Log( "Saving Game to" + SavePath );
		string gameStateDataString = JsonUtility.ToJson( gameState, true );
		File.WriteFile( SavePath, gameStateDataString );
	}
	
	/// <summary>
	/// The 0–10 scale is remapped to 1–10 so that log10 spans 0–1 before it is mapped onto
	/// VOLUMELIMITS. For example, 10 gives log10(10) = 1, which is +6 dB. A value of 0 or below
	/// gives -80 dB.
	/// </summary>
	private static float CalculateLogarithmicVolume( float linearVolume )
	{
		float attenuation = -80; // -96 is the lowest possible volume - 80 seems quiet enough
		if( linearVolume > 0 )
		{
			float converted = MapFloat.Map(  linearVolume, new Vector2(0, 10), new Vector2(1,10), true);
			float val = Mathf.Max(0f, Mathf.Log10(converted));
			attenuation = MapFloat.Map( val, new Vector2(0f,1f), VOLUMELIMITS, true );
		}
		return attenuation;
	}

	[Serializable]
	public struct Settings
	{
		public enum Quality
		{
			Low = 2,
			Medium = 7,
			High = 12
		}

		[Serializable]
		public struct PCResolution
		{
			public int width;
			public int height;
			public int refreshRate;

			public void SetFromResolution( Resolution res )
			{
				width = res.width;
				height = res.height;
				refreshRate = res.refreshRate;
			}
		}
		
		public const int ANTI_ALIASING = 0;

		public int musicVolume;
		public int sfxVolume;
		public PCResolution resolution;
		public bool fullScreen;
		public bool vSync;
		
		/// <summary>
		/// Private, but serialized so that it still appears in the saved JSON.
		/// </summary>
		[SerializeField]
		private int antiAliasing;

		/// <summary>
		/// Always reads ANTI_ALIASING, whatever the stored field holds or is assigned.
		/// </summary>
		public int AntiAliasing
		{
			get
			{	
				return ANTI_ALIASING;
			}
			set
			{
				antiAliasing = ANTI_ALIASING;
			}
		}

		public void Apply()
		{
			Debug.Log("Applying Settings: res: " + resolution.width + " x " + resolution.height + " @ " + resolution.refreshRate
				+ " fullscreen: " + fullScreen + " vSync: " + vSync + " antialiaing: " + AntiAliasing);
			Screen.SetResolution(resolution.width, resolution.height, fullScreen, resolution.refreshRate);
			QualitySettings.vSyncCount = vSync ? 1 : 0;
			QualitySettings.antiAliasing = AntiAliasing;
			GameState.MusicVolume = musicVolume;
			GameState.SFXVolume = sfxVolume;
		}
	}
	
	/// <summary>
	/// POCO for serializing game state data
	/// Eg. Not deriving from unity componenet and ScriptableObject
	/// </summary>
	public struct SyncedData
	{
		/// <summary>
		/// The level progress.
		/// </summary>
		public int levelProgress;
		
		/// <summary>
		/// The current level.
		/// </summary>
		public int currentLevel;
		
		/// <summary>
		/// The ticks which indicates the last time the save was written
		/// </summary>
		public long ticks;
	}
}
