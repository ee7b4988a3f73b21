namespace PlayFab
{
    /// <summary>
    /// Callback invoked with the error of a failed request.
    /// </summary>
    public delegate void ErrorCallback(PlayFabError error);
}
