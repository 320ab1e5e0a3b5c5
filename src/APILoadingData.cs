/// <summary>
/// Holds the options for a loading state: whether to show an indicator and an overlay, whether the
/// title bar stays enabled, and the message text. The parameterless constructor turns all three
/// flags on and takes the message from the localized default key.
/// </summary>
public class APILoadingData {
    #region Public Declarations
    public APILoadingData() : this(true, true, true, LocalizationManager.Instance["API.Load.Default.Message"]) {
    }

    public APILoadingData (bool showIndicator, bool showOverlay, bool titlebarEnabled, string loadingMessage) {
        this.ShowIndicator = showIndicator;
        this.ShowOverlay = showOverlay;
        this.TitlebarEnabled = titlebarEnabled;
        this.LoadingMessage = loadingMessage;
    }
    public bool ShowIndicator { get; set; }
    public bool ShowOverlay { get; set; }
    public bool TitlebarEnabled { get; set; }
    public string LoadingMessage { get; set; }
    #endregion
}
