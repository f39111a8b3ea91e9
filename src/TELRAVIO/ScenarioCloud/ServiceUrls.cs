namespace TELRAVIO.ScenarioCloud
{
    public static class ServiceUrls
    {
        /// <summary>
        /// the live scenario cloud service; reachable means online
        /// </summary>
        public static readonly string LiveServiceUrl = "https://live.example/scenariocloud/";
    }

    /// <summary>
    /// separators of a start link: URLScheme, then StartScenarioSplitter, the user's name, UserSplitter, the user's id,
    /// UserSplitter, then a scenario (CloudSettings.ContentLinkMarker + CloudSettings.ScenarioLinkMarker + id) or a collection
    /// (CloudSettings.ContentLinkMarker + CloudSettings.CollectionLinkMarker + id), ended by UrlCommandSplitterEnd
    /// </summary>
    public static class LEAP
    {
        public static readonly string StartScenarioSplitter = "#";
        public static readonly string UserSplitter = "|";
        public static readonly string UrlCommandSplitterEnd = ";";
    }
}
