/*
 * Shows a single WebView as the app's main screen. It keeps main-frame navigation inside the view
 * only for URLs whose scheme and host match the configured in-app home page, and hands other links
 * to an outside app with a toast. WebViewClientImpl and WebChromeClientImpl share the same
 * progress and error panes: starting a navigation dims the view and shows progress, reaching 100%
 * reveals the page unless the error pane is up, and an SSL error hides the view behind the error
 * pane. File uploads go through a static slot: the chrome client stores the pending callback and
 * starts a picker, and MainActivity.OnActivityResult routes the result back to FileChooser.handle.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Http;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidUri = Android.Net.Uri;

namespace Ellalor.Ssp.Android
{
    public static class AndroidUtil
    {
        public static class FileChooser
        {
            /// <summary>
            /// Used both when starting the picker in OnShowFileChooser and when matching in
            /// OnActivityResult, so the picker's result only reaches handle if the two codes agree.
            /// </summary>
            internal const int requestCode = 220785;

            /// <summary>
            /// Holds at most one pending picker; a new OnShowFileChooser replaces an earlier one.
            /// Only Item2 is read by handle.
            /// </summary>
            internal static Tuple<WebView, IValueCallback> activeFilePathCallback { get; set; }

            /// <summary>
            /// When the result is Ok, the picked URI goes back as a one-element array; any other
            /// result sends null, which tells the page the choice was cancelled. If nothing is
            /// pending, the call returns early.
            /// </summary>
            public static void handle(Context context, Result resultCode, Intent data)
            {
                var pending = activeFilePathCallback;
                if (pending == null)
                {
                    return;
                }

                var callback = pending.Item2;
                if (resultCode == Result.Ok)
                {
                    callback.OnReceiveValue(Java.Lang.Object.FromArray(new[] { data.Data }));
                }
                else
                {
                    callback.OnReceiveValue(null);
                }
                // Clearing the slot makes each callback get exactly one answer; a later result
                // with no pending picker hits the early return.
                activeFilePathCallback = null;
            }
        }
    }

    /// <summary>
    /// Its fields are assigned in MainActivity.OnCreate before the client is attached to the
    /// WebView.
    /// </summary>
    public class WebViewClientImpl : WebViewClient
    {
        internal View progressPane;
        internal Func<AndroidUri, bool> isSspUrl;
        internal View errorPane;
        internal TextView errorText;
        internal bool errored;

        public override bool ShouldOverrideUrlLoading(WebView webView, IWebResourceRequest request)
        {
            // Subframe requests skip the URL check and are left to the base class.
            if (request.IsForMainFrame)
            {
                if (this.isSspUrl(request.Url))
                {
                    // The chrome client sets the alpha back to 1 once progress reaches 100.
                    webView.Alpha = 0.15f;
                    this.errorPane.Visibility = ViewStates.Gone;
                    this.progressPane.Visibility = ViewStates.Visible;
                    this.errored = false;
                    return false;
                }

                // Returning true stops the WebView from loading the URL; an ACTION_VIEW intent
                // opens it in another app instead.
                webView.Context.StartActivity(new Intent(Intent.ActionView, request.Url));
                Toast.MakeText(Application.Context, Application.Context.Resources.GetString(Resource.String.sg_ssp_message_other_urls), ToastLength.Long).Show();
                return true;
            }

            return base.ShouldOverrideUrlLoading(webView, request);
        }

        /// <summary>
        /// Besides the WebView, retry and restart call this overload directly to reset the panes
        /// before loading. A null or blank URL counts as in-app, so the reset still happens when
        /// the view has no current URL.
        /// </summary>
        [Obsolete]
        public override bool ShouldOverrideUrlLoading(WebView webView, string url)
        {
            if (string.IsNullOrWhiteSpace(url) || this.isSspUrl(AndroidUri.Parse(url)))
            {
                webView.Alpha = 0.15f;
                this.errorPane.Visibility = ViewStates.Gone;
                this.progressPane.Visibility = ViewStates.Visible;
                this.errored = false;
                return false;
            }

            webView.Context.StartActivity(new Intent(Intent.ActionView, AndroidUri.Parse(url)));
            Toast.MakeText(Application.Context, Application.Context.Resources.GetString(Resource.String.sg_ssp_message_other_urls), ToastLength.Long).Show();
            return true;
        }

        /// <summary>
        /// Hides the page entirely and formats "ssl-cert" into the failure message. Leaving the
        /// error pane visible keeps OnProgressChanged from showing the view again.
        /// </summary>
        public override void OnReceivedSslError(WebView webView, SslErrorHandler handler, SslError error)
        {
            this.progressPane.Visibility = ViewStates.Gone;
            webView.Visibility = ViewStates.Gone;
            this.errorText.Text = string.Format(webView.Context.Resources.GetString(Resource.String.sg_ssp_message_failed_to_connect), "ssl-cert");
            this.errorPane.Visibility = ViewStates.Visible;
            this.errored = true;
        }
    }

    public class WebChromeClientImpl : WebChromeClient
    {
        internal View progressPane;
        internal Func<AndroidUri, bool> isSspUrl;
        internal View errorPane;

        public override void OnProgressChanged(WebView webView, int newProgress)
        {
            // Example: after an SSL error the error pane is visible, so reaching 100% leaves the
            // web view hidden and the error message on screen.
            if (newProgress == 100 && this.errorPane.Visibility != ViewStates.Visible)
            {
                this.progressPane.Visibility = ViewStates.Gone;
                webView.Visibility = ViewStates.Visible;
                webView.Alpha = 1f;
            }
        }

        /// <summary>
        /// Returning true means this code owns the callback until FileChooser.handle answers it.
        /// The cast requires the WebView's context to be an Activity.
        /// </summary>
        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            AndroidUtil.FileChooser.activeFilePathCallback = Tuple.Create(webView, filePathCallback);
            ((Activity)webView.Context).StartActivityForResult(fileChooserParams.CreateIntent(), AndroidUtil.FileChooser.requestCode);
            return true;
        }
    }

    [Activity(Label = "@string/sg_ssp_app_name", MainLauncher = true, Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.App.Starting", LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : AndroidX.Activity.ComponentActivity
    {
        /// <summary>
        /// Scheme and host are compared without regard to case. The path test is exact and
        /// case-sensitive, so only the proxy-post path on the same host is sent outside the app.
        /// </summary>
        internal bool isSspUrl(Uri sspUrl, AndroidUri candidateUrl)
        {
            return sspUrl.Scheme.Equals(candidateUrl.Scheme, StringComparison.OrdinalIgnoreCase)
                && sspUrl.Host.Equals(candidateUrl.Host, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(candidateUrl.Path, "/sg/ssp/proxy-post");
        }

        internal void retry(WebView webView, WebViewClientImpl webViewClientImpl)
        {
            // Called first so the panes and alpha are reset before the reload starts.
            webViewClientImpl.ShouldOverrideUrlLoading(webView, webView.Url);
            webView.Reload();
        }

        internal void restart(WebView webView, WebViewClientImpl webViewClientImpl)
        {
            // Uses the start-page resource, a different resource from the in-app home page used
            // for the URL check and for back navigation.
            var sspStartPage = webView.Context.Resources.GetString(Resource.String.sg_ssp_url_home);
            // Already on the start page: reload it. Otherwise load it. Either way the overlay
            // state is reset first.
            if (string.Equals(webView.Url, sspStartPage))
            {
                webViewClientImpl.ShouldOverrideUrlLoading(webView, webView.Url);
                webView.Reload();
            }
            else
            {
                webViewClientImpl.ShouldOverrideUrlLoading(webView, sspStartPage);
                webView.LoadUrl(sspStartPage);
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Installed before base.OnCreate so the splash theme is in place as the activity
            // starts.
            AndroidX.Core.SplashScreen.SplashScreen.InstallSplashScreen(this);
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.sg_ssp_activity_main);

            // Parsed once as an absolute URI; both clients' predicates capture this one value.
            var inappHomePage = new Uri(
                Application.Context.Resources.GetString(Resource.String.sg_ssp_url_inapp_home_page),
                UriKind.Absolute);
            var webView = this.FindViewById<WebView>(Resource.Id.sg_ssp_web_view_main);
            var progressPane = this.FindViewById<View>(Resource.Id.sg_ssp_progress_pane);
            var errorPane = this.FindViewById<View>(Resource.Id.sg_ssp_error_pane);
            var webViewClient = new WebViewClientImpl { isSspUrl = url => this.isSspUrl(inappHomePage, url), progressPane = progressPane, errorPane = errorPane, errorText = errorPane.FindViewById<TextView>(Resource.Id.sg_ssp_error_text) };

            var webChromeClient = new WebChromeClientImpl { isSspUrl = url => this.isSspUrl(inappHomePage, url), progressPane = progressPane, errorPane = errorPane };

            // The progress pane and the error pane each contain a button with this id. Looking it
            // up inside each pane gives each button its own handler.
            var progressRetryButton = progressPane.FindViewById<Button>(Resource.Id.sg_ssp_button_restart);
            progressRetryButton.Click += (sender, args) => this.retry(webView, webViewClient);

            var errorRetryButton = errorPane.FindViewById<Button>(Resource.Id.sg_ssp_button_restart);
            errorRetryButton.Click += (sender, args) => this.retry(webView, webViewClient);

            var errorRestartButton = errorPane.FindViewById<Button>(Resource.Id.sg_ssp_button_restart1);
            errorRestartButton.Click += (sender, args) => this.restart(webView, webViewClient);

            webView.Download += (sender, args) => { };

            var webSettings = webView.Settings;

            webSettings.JavaScriptEnabled = true;
            webSettings.AllowContentAccess = true;
            webSettings.AllowFileAccess = true;
            webSettings.AllowFileAccessFromFileURLs = true;
            webSettings.CacheMode = CacheModes.Normal;

            webSettings.DomStorageEnabled = true;
            webSettings.DatabaseEnabled = true;
            // Both clients are attached before the first load so that it already goes through
            // them.
            webView.SetWebViewClient(webViewClient);
            webView.SetWebChromeClient(webChromeClient);
            this.restart(webView, webViewClient);
        }

        public override void OnBackPressed()
        {
            var inappHomePage = Application.Context.Resources.GetString(Resource.String.sg_ssp_url_inapp_home_page);

            var webView = this.FindViewById<WebView>(Resource.Id.sg_ssp_web_view_main);

            // The comparison is an exact, case-insensitive string match on the whole URL. On the
            // home page, or with no history, back falls through to the default behaviour.
            if (webView.CanGoBack()
                && !webView.Url.Equals(inappHomePage, StringComparison.OrdinalIgnoreCase))
            {
                webView.GoBack();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any other request code goes to the base class.
            if (requestCode == AndroidUtil.FileChooser.requestCode)
            {
                AndroidUtil.FileChooser.handle(this, resultCode, data);
            }
            else
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }
    }
}
