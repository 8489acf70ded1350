// Stand-in for the Google Play Games plug-in (sign-in and saved games): there is no account here, so nobody is signed in and saved-game calls report AuthenticationError.
using System;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public class PlayGamesClientConfiguration
    {
        public bool SavedGamesEnabled { get; private set; }

        public class Builder
        {
            private bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { SavedGamesEnabled = savedGames };
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseUnmerged
    }

    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError
    }

    public interface ISavedGameMetadata
    {
    }

    public class SavedGameMetadataUpdate
    {
        public TimeSpan? PlayedTime { get; private set; }
        public string Description { get; private set; }

        public class Builder
        {
            private readonly SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                update.PlayedTime = newPlayedTime;
                return this;
            }

            public Builder WithUpdatedDescription(string description)
            {
                update.Description = description;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return update;
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        public ISavedGameClient SavedGame { get; } = new RefusingSavedGameClient();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance.Configuration = configuration;
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void SignOut()
        {
        }

        // Every saved-game request fails: nobody is signed in.
        private class RefusingSavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, new byte[0]);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
            }
        }
    }
}
