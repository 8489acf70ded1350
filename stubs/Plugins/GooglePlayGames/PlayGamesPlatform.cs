// Stand-in for the Google Play Games plug-in (sign-in and saved games): a plain local player is signed in when the game asks, unless the host refuses it; saved games are files in one folder under the system's temp folder (a folder that cannot be made fails the open, as a network error would).
using System;
using System.IO;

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
        InternalError,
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

        // ---- Host-facing part (not a plug-in API): refuse the sign-in; the folder of the saved games. ----
        public static bool RefuseSignIn;
        public static string SavedGamesFolder;

        private bool authenticated;

        /// <summary>
        /// Only stored; nothing in this stub logs, whereas the plug-in turns its own debug logging
        /// on and off with it.
        /// </summary>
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

        public ISavedGameClient SavedGame { get; } = new FolderSavedGameClient();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            // The configuration is only kept; the saved-game calls here never check
            // SavedGamesEnabled, while the plug-in needs EnableSavedGames before its saved-game
            // client can be used.
            Instance.Configuration = configuration;
        }

        // Makes the plug-in's local player the one UnityEngine.Social signs in.
        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.active = new LocalPlayer();
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public void SignOut()
        {
            authenticated = false;
        }

        internal static void ResetInternal()
        {
            instance = null;
            RefuseSignIn = false;
            SavedGamesFolder = null;
        }

        private class LocalPlayer : UnityEngine.SocialPlatforms.ILocalUser
        {
            public bool authenticated { get { return Instance.authenticated; } }

            public void Authenticate(Action<bool> callback)
            {
                Authenticate((success, message) => callback?.Invoke(success));
            }

            /// <summary>
            /// The answer comes before this returns, with no network step; the plug-in signs in
            /// asynchronously and calls back later.
            /// </summary>
            public void Authenticate(Action<bool, string> callback)
            {
                Instance.authenticated = !RefuseSignIn;
                callback?.Invoke(Instance.authenticated, RefuseSignIn ? "The sign-in was refused." : null);
            }
        }

        private class SavedGameFile : ISavedGameMetadata
        {
            public string Path;
        }

        // A saved game is the file of its name in the folder; nobody signed in gets AuthenticationError; no saved game (null) is refused with an exception.
        private class FolderSavedGameClient : ISavedGameClient
        {
            /// <summary>
            /// The data source and conflict strategy are ignored and the callback runs at once;
            /// with one file per name there is no conflict to resolve.
            /// </summary>
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                if (!Instance.authenticated)
                {
                    callback(SavedGameRequestStatus.AuthenticationError, null);
                    return;
                }
                string folder = SavedGamesFolder ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-standin-saved-games");
                try { Directory.CreateDirectory(folder); }
                catch (IOException) { callback(SavedGameRequestStatus.InternalError, null); return; }
                callback(SavedGameRequestStatus.Success, new SavedGameFile { Path = System.IO.Path.Combine(folder, filename) });
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                if (metadata == null) throw new ArgumentNullException(nameof(metadata));
                SavedGameFile game = metadata as SavedGameFile;
                if (game == null || !Instance.authenticated)
                {
                    completedCallback(SavedGameRequestStatus.AuthenticationError, new byte[0]);
                    return;
                }
                completedCallback(SavedGameRequestStatus.Success, File.Exists(game.Path) ? File.ReadAllBytes(game.Path) : new byte[0]);
            }

            /// <summary>
            /// updateForMetadata is ignored, so played time and description are not stored, unlike
            /// the plug-in, which writes them to the saved game's metadata.
            /// </summary>
            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                if (metadata == null) throw new ArgumentNullException(nameof(metadata));
                SavedGameFile game = metadata as SavedGameFile;
                if (game == null || !Instance.authenticated)
                {
                    callback(SavedGameRequestStatus.AuthenticationError, null);
                    return;
                }
                File.WriteAllBytes(game.Path, updatedBinaryData);
                callback(SavedGameRequestStatus.Success, game);
            }
        }
    }
}
