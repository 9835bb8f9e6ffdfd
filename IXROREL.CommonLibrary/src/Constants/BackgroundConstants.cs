namespace IXROREL.CommonLibrary.Constants
{
    /// <summary>
    /// Constants for Games download
    /// </summary>
    public static class BackgroundConstants
    {
        /// <summary>
        /// Used in BST App and BackgroundWorker Project
        /// </summary>
        public const string BackgroundDownloadTriggerName = "DownloadTasks";

        /// <summary>
        /// Used in BST App and BackgroundWorker Project
        /// </summary>
        public const string BackgroundDownloadTaskEntryPoint = "GCP.BackgroundTasks.DownloadTasks";

        /// <summary>
        /// Relative folder names; callers combine them with a base folder.
        /// </summary>
        public const string StagingFolderPath = "Staging";
        public const string GamesLocalFolderPath = "Games";
        public const string Games2LocalFolderPath = "Games2";

        public const string Games2AssetsLocalFolderPath = "Assets";
        /// <summary>
        /// A nested path under Games2, using a Windows separator.
        /// </summary>
        public const string Games2LocalCacheFolderPath = @"Games2\cache";

        public const string ThemesFolder = "Themes";

        /// <summary>
        /// Date Key to store in local setting (.ini)
        /// </summary>
        public const string GamesSettingDateKey = "GamesSettingDate";

        /// <summary>
        /// Date Key to store in local setting (.ini)
        /// </summary>
        public const string GamesSettingFirstTimeDownloadedKey = "GamesSettingFirstTime";

        /// <summary>
        /// Jsons download interval time
        /// </summary>
        public const int GamesDownloadInterval = 72;

        /// <summary>
        /// Rescan games in case user has deleted some or added/modified games in to the folder
        /// </summary>
        public const int GamesRescanInterval = 120;

        /// <summary>
        /// Relative paths with Windows separators.
        /// </summary>
        public const string DefaultMasterGamesJsonPath = @"AssetsText\MasterGames.json";
        public const string DefaultMasterGames2JsonPath = @"AssetsText\MasterGames2.json";
    }
}
