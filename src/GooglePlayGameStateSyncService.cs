/*
 * Syncs level progress with Google Play saved games on behalf of GameState. Initialize signs in
 * and records the result in static flags that every instance shares. LoadRemoteData and UploadData
 * both open the one saved game through GetSavedGame, then either read or commit a JSON-encoded
 * SyncedData. While not authenticated, loading hands back the local state and uploading reports
 * success without contacting the service. Signing in or out also writes GameState.AutoSync, whose
 * setter saves the local state.
 */
using System;
using System.Text;

using UnityEngine;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class GooglePlayGameStateSyncService : IGameStateSyncService
{
	static ISavedGameMetadata saveBundleMetadata = null;
	static bool authenticated = false;
	static bool initialized = false;
	static string saveFilename = "omj-save";
	
	public void Initialize( Action onComplete, Action<string> onError )
	{
		Debug.Log("Initializing from GooglePlayGameStateSyncService: initialized " + initialized );
		Debug.Log("authenticated " + authenticated );
		// Returns at once after an earlier successful sign-in; a failed attempt leaves
		// authenticated false, so a later call would try again.
		if (initialized && authenticated)
		{
			onComplete ();
			return;
		}
		
		// Sign-in is skipped while the user has sync turned off.
		if (!GameState.AutoSync)
		{
			onError( "AutoSync is disabled, so we're not trying to sign in" );
			return;
		}
		
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().
			EnableSavedGames().Build();
		PlayGamesPlatform.InitializeInstance(config);
		
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		// Login.  This will signal onboarding as per Saved Games.
		Social.localUser.Authenticate((bool success, string message) => {
			initialized = true;
			authenticated = success;
			// Mirrors the sign-in result into AutoSync, so one failed sign-in turns sync off and
			// later Initialize calls stop at the AutoSync check until it is set true again.
			GameState.AutoSync = authenticated;

			Debug.Log("After trying to authenticate: authenticated " + authenticated );
			Debug.Log("Social.localUser.authenticated " + Social.localUser.authenticated );

			if (success)
			{
				onComplete();
			}
			else
			{
				onError("authentication failed with message: " + message );
			}
		} );
	}
	
	public void LoadRemoteData( Action<GameState.SyncedData> onLoaded, Action<string> onError )
	{
		Debug.Log("GPGSSS.LoadRemoteData: Social user authenticated: " + Social.localUser.authenticated );
		Debug.Log("authenticated " + authenticated );

		// Without authentication the local progress is returned as if it were remote, stamped with
		// the current time.
		if (!authenticated )
		{
			GameState gameState = GameState.GetCurrentGameState();
			GameState.SyncedData data = new GameState.SyncedData();
			data.levelProgress = gameState.levelProgress;
			data.currentLevel = gameState.currentLevel;
			data.ticks = DateTime.UtcNow.Ticks;
			onLoaded( data );
			return;
		}

		GetSavedGame((status, game) => {
			if(status != SavedGameRequestStatus.Success) {
				onError( "Error opening game: " + status );
				return;
			}
			PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (loadedStatus, loadedBytes ) => {
				if(loadedStatus == SavedGameRequestStatus.Success) {
					// An empty payload means the saved game exists but holds no data yet.
					if( loadedBytes.Length > 0 )
					{
						// ASCII here matches the encoding UploadData uses when writing.
						string savedStr = System.Text.Encoding.ASCII.GetString( loadedBytes );
						GameState.SyncedData data = JsonUtility.FromJson<GameState.SyncedData>( savedStr );
						onLoaded( data );
					}
					else
					{
						//we likely have a new save to start with
						//uploading current game state, this will now be considered fresher as we're authenticated
						GameState gameState = GameState.GetCurrentGameState();
						GameState.SyncedData data = new GameState.SyncedData();
						data.levelProgress = gameState.levelProgress;
						data.currentLevel = gameState.currentLevel;
						//set the timestamp to very low to avoid this uploaded data to be uploaded later again, and override the new save.
						data.ticks = 1;
						onLoaded( data );
					}
				} else {
					onError( "Error reading game: " + loadedStatus );
				}
			});
		});
	}

	public void UploadData( GameState.SyncedData syncedData, Action onComplete, Action<string> onError )
	{
		Debug.Log("GPGSSS.UploadData: authenticated " + authenticated );
		if (!authenticated)
		{
			onComplete();
			return;
		}
		
		// The payload is the ASCII bytes of the JSON text, the same form LoadRemoteData decodes.
		string dataToSave = JsonUtility.ToJson( syncedData );
		byte[] savedData = System.Text.Encoding.ASCII.GetBytes( dataToSave );
		// Need to update the metadata.  Another way would be to change the filename, but
		// keeping it the same means older files will be deleted (when the number of
		// saved games exceeds the maximum number allowed), rather than accumulating and
		// keeping newer saved games from being saved.
		SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder()
			.WithUpdatedPlayedTime (new TimeSpan (1, 1, 1))
			.WithUpdatedDescription( "Saved game at " + DateTime.Now )
				.Build();
		
		
		GetSavedGame(( status, game ) => {
			if(status != SavedGameRequestStatus.Success) {
				onError( "Error opening game: " + status );
				return;
			}
			PlayGamesPlatform.Instance.SavedGame.CommitUpdate( game, updatedMetadata, savedData, (updateStatus, updateGame) => {
				if(updateStatus == SavedGameRequestStatus.Success) {
					onComplete();
				} else {
					onError( "Error saving game: " + updateStatus );
				}
			});
		});
	}
	
	private void GetSavedGame( Action<SavedGameRequestStatus, ISavedGameMetadata> onLoaded )
	{
		// If the platform session is not signed in, it signs in first; onLoaded is only called
		// when that sign-in succeeds.
		if (!PlayGamesPlatform.Instance.IsAuthenticated ())
		{
			Debug.Log("GPGSSS authenticating from GetSavedGame");
			Social.localUser.Authenticate((success) => {
				initialized = success;
				if(success) {
					// The same saveFilename is opened every time, and UseUnmerged lets the library
					// choose a version by itself when the service reports a conflict.
					PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(saveFilename , DataSource.ReadCacheOrNetwork, 
					                                                                          ConflictResolutionStrategy.UseUnmerged, ( status, game ) => {
						onLoaded( status, game );
					});
				}
			});
		}
		else
		{
			PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(saveFilename , DataSource.ReadCacheOrNetwork, 
			                                                                         ConflictResolutionStrategy.UseUnmerged, ( status, game ) => {
				onLoaded( status, game );
			});
		}
	}
	
	public void SignOut()
	{
		if (PlayGamesPlatform.Instance.IsAuthenticated ())
		{
			PlayGamesPlatform.Instance.SignOut();
		}
		// Clearing the flag sends LoadRemoteData and UploadData down their local-only paths, and
		// turning AutoSync off keeps Initialize from signing in again.
		authenticated = false;
		GameState.AutoSync = false;
	}
}
