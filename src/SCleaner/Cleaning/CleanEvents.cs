/*
 * Defines the cleaning task identifiers and the handler signature used to report which task is
 * being run; a handler receives one CleanTaskInfo value per notification.
 */
namespace SCleaner.Cleaning
{
    #region Cleaning delegates

    /// <summary>
    /// Handlers get only the task value, so any progress detail beyond which task started must come
    /// from elsewhere.
    /// </summary>
    public delegate void CleanEventHandler(CleanTaskInfo task);

    #endregion

    #region Enums

    /// <summary>
    /// Holder for the actual cleaning done.
    /// </summary>
    public enum CleanTaskInfo
    {
        CookiesIE,
        CookiesOpera,
        CookiesMozilla,
        FlashEnable,
        FlashDisable,
        FormSuggestEnable,
        FormSuggestDisable,
        HistorySeveral,
        HistoryMozilla,
        HistoryTypedUrls,
        Junk,
        MessengerEnable,
        MessengerDisable,
        MessengerVistaOrHigher,
        CleanPageFileEnable,
        CleanPageFileDisable,
        RecentMozilla,
        RecentOpera,
        RecentAOL,
        RecentSystem,
        RecycleEmpty,
        TemporaryInternetFilesIE,
        TemporaryInternetFilesOpera,
        TemporaryInternetFilesMozilla,
        TemporaryInternetFilesFlash,
        TemporaryFilesTemp,
        TemporaryFilesAOLCache,
        TemporaryFilesJavaCache,

        StingerCheckingForLatestVersion,
        StingerDownloadingLatestVersion,
        StingerWritingStingerSettings,
        StingerBegin,

        /// <summary>
        /// Members take implicit sequential values, so adding one anywhere but the end shifts the
        /// numbers of every member after it.
        /// </summary>
        CookiesChrome,

        HistoryChrome,
        
        CacheChrome,

        TemporaryInternetFilesChrome
    }

    #endregion
}
