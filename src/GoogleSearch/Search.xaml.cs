/*
 * Runs a web search against the Google AJAX search service and shows the hits in a paged list.
 * doSearch builds a request URL from the text box, the current phrase and a start offset, then
 * fetches it asynchronously. client_OpenReadCompleted reads the JSON reply through an XML reader
 * and refills the shared results collection behind the list. The Prev and Next buttons move
 * startIndex by PAGE_SIZE and rerun doSearch with the stored lastPhrase. Clicking a hit previews
 * the page in a WebBrowser when running out of browser, and otherwise shows an information dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Collections.ObjectModel;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Windows.Browser;
using GoogleSearch.Model;
using System.Windows.Data;

namespace GoogleSearch.Views
{
  public partial class Search : Page
  {
    public Search()
    {      
      InitializeComponent();
      // The view wraps the same results collection that client_OpenReadCompleted clears and
      // refills, so the list follows those changes.
      this.pcv = new PagedCollectionView(results);
      
      // If not running out of browser, take out the column with the WebBrowser.
      if (!Application.Current.IsRunningOutOfBrowser)
      {
        // Outside the browser the preview column is not used, so the left column takes both
        // widths; for example, 3 and 2 become 5 and 0.
        ColumnLeft.Width = new GridLength(ColumnLeft.Width.Value + ColumnRight.Width.Value);
        ColumnRight.Width = new GridLength(0);
      }
      this.Loaded += new RoutedEventHandler(Search_Loaded);
      this.StoryboardInit.Begin();
    }

    void Search_Loaded(object sender, EventArgs e)
    {
        this.Results.ItemsSource = this.pcv;
        this.SearchTextBox.Focus();
    }

    // Executes when the user navigates to this page.
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
    }

    /// <summary>
    /// Google API URL relative
    /// 1) Version, 2) Search Phrase, 3) Size of Result (small,large), 4) Page (paged from 0 to 8)
    /// http://ajax.googleapis.com/ajax/services/search/web?v=1.0&q=Lapland&rsz=small&start=0"
    /// </summary>

    private const string GOOGLE_SEARCH_URL = "http://ajax.googleapis.com/ajax/services/search/web?" +
    "v={0}&q={1}&rsz={2}&start={3}";	

    private const string GOOGLE_SEARCH_API_VERSION = "1.0";

    /// <summary>
    /// Passed as the rsz value in the request URL.
    /// </summary>
    private string resultSize = "large";

    /// <summary>
    /// The step for startIndex, so the pages start at 0, 8, 16 and so on.
    /// </summary>
    private int PAGE_SIZE = 8;
    /// <summary>
    /// Starts empty, so the first non-empty search always counts as a new phrase.
    /// </summary>
    private string lastPhrase = "";
    private int startIndex = 0;
    private ObservableCollection<GoogleSearchResult> results = new ObservableCollection<GoogleSearchResult>();
    private PagedCollectionView pcv;

   // This method will execute when the user uses the Search from the Top Left.
    private void doSearch()
    {
      if (!String.IsNullOrEmpty(this.SearchTextBox.Text))
      {
        StoryboardAfterSearchPressed.Begin();
        this.BusyIndicator.IsBusy = true;
        // A new phrase resets paging to offset 0 and disables Prev. Repeating the same phrase
        // keeps the current startIndex, which is how the paging buttons reach later pages.
        if (lastPhrase != this.SearchTextBox.Text)
        {
            this.PrevPageBtn.IsEnabled = false;            
            this.startIndex = 0;
            lastPhrase = this.SearchTextBox.Text;

            NextPageBtn.Visibility = PrevPageBtn.Visibility = Visibility.Visible;
        }

        // A new client is made for each search. The busy indicator set above is cleared only when
        // its completion handler runs.
        WebClient client = new WebClient();
        client.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
        // With the phrase Lapland and offset 8 this gives ...?v=1.0&q=Lapland&rsz=large&start=8.
        String search = String.Format(GOOGLE_SEARCH_URL, GOOGLE_SEARCH_API_VERSION,
          HttpUtility.UrlEncode(this.SearchTextBox.Text), 
          resultSize, 
          startIndex);
        client.OpenReadAsync(new Uri(search));
      }
      else
      {
        ChildWindow errorWin = new ErrorWindow("No phrase to search for!", "You have to enter a phrase to search for on Google.");
        errorWin.Show();
      }
    }

    // This method will process the response from Google API.
    private void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
    {
      if (e.Error == null)
      {
        List<GoogleSearchResult> innerResults = new List<GoogleSearchResult>();


        // The JSON is read as XML, where object keys become element names and array entries become
        // "item" elements.
        XmlReader reader = JsonReaderWriterFactory.CreateJsonReader(e.Result, XmlDictionaryReaderQuotas.Max);
        // The list is cleared only on success, so after a failed request the previous hits stay
        // visible.
        results.Clear();
        while (reader.Read())
        {
          // Reading stops at the first "cursor" element, so any "item" elements after it are never
          // read.
          if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == "cursor"))
          {
            break;
          }
          if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == "item"))
          {
            GoogleSearchResult result = new GoogleSearchResult();
            // The fields are read in a fixed order: unescapedUrl, url and visibleUrl, then a jump
            // to titleNoFormatting and content. This relies on the keys appearing in that order
            // within each item.
            reader.ReadToDescendant("unescapedUrl");
            result.UnescapedUrl = reader.ReadElementContentAsString();
            reader.MoveToContent();
            result.Url = reader.ReadElementContentAsString();
            reader.MoveToContent();
            result.VisibleUrl = reader.ReadElementContentAsString();
            reader.ReadToFollowing("titleNoFormatting");
            reader.MoveToContent();
            result.TitleNoFormatting = reader.ReadElementContentAsString();
            reader.MoveToContent();
            result.Content = reader.ReadElementContentAsString();
            results.Add(result);
          }
        }
      }
      else
      {
        ChildWindow errorWin = new ErrorWindow(e.Error);
        errorWin.Show();
      }
      // Runs after both success and error, so the busy state always ends.
      this.BusyIndicator.IsBusy = false;
      StoryboardAfterSearchCompleted.Begin();
    }

    // This is a Click event handler for the search button.
    private void SearchButton_Click(object sender, RoutedEventArgs e)
    {
      doSearch();
    }

    // This is a Click event handler for the search results.
    private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
    {
      if (Application.Current.IsRunningOutOfBrowser)
      {
        WebBrowserQuick.Visibility = Visibility.Visible;

        // Get the URL from the CommandParameter property.
        String url = ((HyperlinkButton)sender).CommandParameter.ToString();
        // The URL is HTML-encoded before it goes into the src attribute of the iframe that fills
        // the browser control.
        WebBrowserQuick.NavigateToString("<iframe src=\"" + HttpUtility.HtmlEncode(url) + "\" style=\"width: 100%; height: 100%; margin: 0; border: 0;\"></iframe>");
      }
      else
      {
        ChildWindow win = new ChildWindow();
        win.Title = "Information";
        win.Width = 250;
        StackPanel panel = new StackPanel();
        TextBlock block = new TextBlock();
        block.TextWrapping = TextWrapping.Wrap;
        // The text depends on whether the application still needs installing or only needs
        // launching out of browser.
        block.Text = (Application.Current.InstallState != InstallState.Installed ?
          "Application has to be installed and running out of browser in order to enable the Preview functionality." :
          "Application is installed, but it has to be running out of browser in order to enable the Preview functionality.");
        Button button = new Button();
        button.Content = "Close";
        button.Click += (sender2, e2) => win.Close();
        button.Width = 80;
        panel.Children.Add(block);
        panel.Children.Add(button);
        win.Content = panel;
        win.HasCloseButton = true;
        win.Show();
      }
    }

    private void PrevPageBtn_Click(object sender, RoutedEventArgs e)
    {
        // Steps back only when a whole page lies before the current one; going from 8 to 0
        // disables Prev.
        if (startIndex >= PAGE_SIZE)
        {
            startIndex -= PAGE_SIZE;
            // Restores the stored phrase, so doSearch sees no new phrase and keeps the changed
            // startIndex. Any edit still in the box is discarded.
            SearchTextBox.Text = lastPhrase;
            if(startIndex == 0) PrevPageBtn.IsEnabled = false;
            doSearch();
        }
    }

    private void NextPageBtn_Click(object sender, RoutedEventArgs e)
    {
        // There is no upper bound here; the offset grows by 8 on each click.
        startIndex += PAGE_SIZE;
        SearchTextBox.Text = lastPhrase;
        PrevPageBtn.IsEnabled = true;
        doSearch();
    }

    private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        doSearch();
      }     
    }
  }
}
