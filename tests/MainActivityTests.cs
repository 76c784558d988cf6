using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Ellalor.Ssp.Android;
using Xunit;

// One class: Application.Context and what the device shows are static in the stand-in, so these tests run one at a time.
public class MainActivityTests
{
    private const string Home = "https://localhost/sg/ssp/";
    private const string Account = "https://localhost/sg/ssp/account";

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from its own launch, with
    /// Shown holding just the startup load.
    /// </summary>
    private readonly Activity activity = Application.Launch(typeof(MainActivity).Assembly);

    private WebView WebView => this.activity.FindViewById<WebView>(Resource.Id.sg_ssp_web_view_main);

    private ViewStates Pane(int id) => this.activity.FindViewById<View>(id).Visibility;

    [Fact]
    public void OpensThePortal()
    {
        Assert.Equal("SSP", this.activity.Title);
        Assert.Single(Application.Shown);
        this.AssertShowing(Home);
    }

    [Fact]
    public void BrowsesPortalLinksInTheApp()
    {
        this.WebView.Tap(Account);

        this.AssertShowing(Account);
    }

    [Theory]
    [InlineData("https://example.org/")]
    [InlineData("http://localhost/sg/ssp/account")]
    [InlineData("https://localhost/sg/ssp/proxy-post")]
    public void HandsOtherLinksOut(string url)
    {
        Application.Shown.Clear();

        this.WebView.Tap(url);

        Assert.Equal(Home, this.WebView.Url);
        Assert.Equal(new[] { "intent: android.intent.action.VIEW " + url, "toast: This page opens outside the app." }, Application.Shown);
    }

    [Fact]
    public void BackGoesThroughThePagesThenLeaves()
    {
        this.WebView.Tap(Account);

        // The first back steps the web view from Account back to Home; with no history left, the
        // second back finishes the activity.
        this.activity.OnBackPressed();
        Assert.Equal(Home, this.WebView.Url);
        Assert.False(this.activity.IsFinishing);

        this.activity.OnBackPressed();
        Assert.True(this.activity.IsFinishing);
    }

    [Fact]
    public void BackOnTheInAppHomePageLeaves()
    {
        this.WebView.Tap("https://localhost/sg/ssp/inapp");

        // Although Home is behind it in the history, back on the in-app home page finishes at once
        // and leaves the page in place.
        this.activity.OnBackPressed();

        Assert.True(this.activity.IsFinishing);
        Assert.Equal("https://localhost/sg/ssp/inapp", this.WebView.Url);
    }

    [Fact]
    public void SslErrorShowsTheErrorPaneAndThePageStaysHiddenWhenItCompletes()
    {
        this.WebView.ReportSslError();

        // ReportSslError also reports progress 100 after the error, so these checks show that the
        // completed load does not bring the page back.
        Assert.Equal(ViewStates.Gone, this.WebView.Visibility);
        Assert.Equal(ViewStates.Gone, this.Pane(Resource.Id.sg_ssp_progress_pane));
        Assert.Equal(ViewStates.Visible, this.Pane(Resource.Id.sg_ssp_error_pane));
        Assert.Equal("Could not connect to the portal (ssl-cert).", this.activity.FindViewById<TextView>(Resource.Id.sg_ssp_error_text).Text);
    }

    [Theory]
    [InlineData(Resource.Id.sg_ssp_progress_pane)]
    [InlineData(Resource.Id.sg_ssp_error_pane)]
    public void RetryReloadsThePageThatWasShowing(int pane)
    {
        this.WebView.Tap(Account);
        this.WebView.ReportSslError();

        // Both panes hold a button with this id; searching inside the given pane picks the one in
        // that pane.
        this.Press(pane, Resource.Id.sg_ssp_button_restart);

        this.AssertShowing(Account);
    }

    [Fact]
    public void RestartGoesToTheStartPage()
    {
        this.WebView.Tap(Account);
        this.WebView.ReportSslError();

        this.Press(Resource.Id.sg_ssp_error_pane, Resource.Id.sg_ssp_button_restart1);

        this.AssertShowing(Home);
    }

    [Fact]
    public void RestartOnTheStartPageReloadsIt()
    {
        this.Press(Resource.Id.sg_ssp_error_pane, Resource.Id.sg_ssp_button_restart1);

        Assert.Equal(new[] { "load: " + Home, "load: " + Home }, Application.Shown);
        Assert.False(this.WebView.CanGoBack());
    }

    [Fact]
    public void UploadHandsThePickedFileOrNullToThePage()
    {
        Application.Shown.Clear();

        this.WebView.ClickFileInput();
        this.activity.DeliverResult(this.activity.ResultRequestCode, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("file:///tmp/report.pdf") });
        this.WebView.ClickFileInput();
        this.activity.DeliverResult(this.activity.ResultRequestCode, Result.Canceled, null);

        Assert.Equal(new[] { "upload: file:///tmp/report.pdf", "upload: null" }, Application.Shown);
    }

    [Fact]
    public void AResultForAnotherRequestDoesNotReachThePage()
    {
        Application.Shown.Clear();

        this.WebView.ClickFileInput();
        this.activity.DeliverResult(this.activity.ResultRequestCode + 1, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("file:///tmp/report.pdf") });

        // Nothing at all is logged, not even an upload of null, so the page's callback is not
        // called for a result under another request code.
        Assert.Empty(Application.Shown);
    }

    // The page has just loaded, and shows at full alpha with both panes gone.
    private void AssertShowing(string url)
    {
        Assert.Equal("load: " + url, Application.Shown[^1]);
        Assert.Equal(url, this.WebView.Url);
        // Compared as one tuple, so a failure reports visibility and alpha together.
        Assert.Equal((ViewStates.Visible, 1f), (this.WebView.Visibility, this.WebView.Alpha));
        Assert.Equal(ViewStates.Gone, this.Pane(Resource.Id.sg_ssp_progress_pane));
        Assert.Equal(ViewStates.Gone, this.Pane(Resource.Id.sg_ssp_error_pane));
    }

    private void Press(int pane, int button) => this.activity.FindViewById<View>(pane).FindViewById<Button>(button).PerformClick();
}
