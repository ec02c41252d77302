namespace GoogleSearch.Model
{
  /// <summary>
  /// One result of the Google AJAX Search API, as the result list shows it.
  /// </summary>
  public class GoogleSearchResult
  {
    public string UnescapedUrl { get; set; }
    public string Url { get; set; }
    public string VisibleUrl { get; set; }
    public string TitleNoFormatting { get; set; }
    public string Content { get; set; }
  }
}
