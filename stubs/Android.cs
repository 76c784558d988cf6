// A stand-in for the Android host (Mono.Android, AndroidX Activity and Core.SplashScreen, the system WebView), which
// NuGet does not serve. It holds the members that src/ calls, in their Android form, and a few calls marked "host side"
// with which the example and the tests do the launcher's and the device's part. It reads the app's own resources
// beside the build output; its WebView loads nothing over a network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net.Http;
using Android.OS;
using Android.Views;

namespace Java.Lang
{
    public class Object
    {
        internal Array array;

        public static Object FromArray<T>(T[] value)
        {
            return new Object { array = value };
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private string text;
        private System.Uri uri;

        public string Scheme => this.uri.Scheme;

        public string Host => this.uri.Host;

        public string Path => this.uri.LocalPath;

        public static Uri Parse(string uriString)
        {
            // Unlike Android's Uri.parse, which accepts any string, this stub builds a System.Uri
            // and so throws on a relative or malformed string.
            return new Uri { text = uriString, uri = new System.Uri(uriString) };
        }

        public override string ToString()
        {
            return this.text;
        }
    }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleTask = 2
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenSize = 0x400
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        private readonly Type resource;
        private readonly XElement strings;

        internal Resources(Type resource)
        {
            this.resource = resource;
            this.strings = XElement.Load(PathOf("values", "strings"));
        }

        public string GetString(int id)
        {
            var name = this.NameOf("String", id);
            return this.strings.Elements("string").First(e => (string)e.Attribute("name") == name).Value;
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is ignored here. An unknown name gives 0, as on Android, but an unknown
            // defType throws from First, where Android gives 0.
            var field = this.resource.GetNestedTypes().First(t => t.Name.Equals(defType, StringComparison.OrdinalIgnoreCase)).GetField(name);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        internal string NameOf(string type, int id)
        {
            return this.resource.GetNestedType(type).GetFields().First(f => (int)f.GetValue(null) == id).Name;
        }

        internal static string PathOf(string folder, string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", folder, name + ".xml");
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Resources Resources { get; internal set; }

        public void StartActivity(Intent intent)
        {
            // Unlike Android, this only logs the action and data; no activity is resolved or
            // started.
            Application.Shown.Add($"intent: {intent.Action} {intent.Data}");
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action = null, Android.Net.Uri uri = null)
        {
            this.Action = action;
            this.Data = uri;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0, Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; private set; }

        // host side: what the device shows, in order (loads, toasts, started intents, uploads, a finished activity)
        public static readonly List<string> Shown = new List<string>();

        // host side: the launcher starts the activity that [Activity(MainLauncher = true)] marks
        public static Activity Launch(Assembly app)
        {
            var type = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var resources = new Resources(app.GetTypes().Single(t => t.Name == "Resource"));
            Shown.Clear();
            Context = new Application { Resources = resources };
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Resources = resources;
            var label = type.GetCustomAttribute<ActivityAttribute>().Label;
            activity.Title = resources.GetString(resources.GetIdentifier(label.Split('/')[1], "string", null));
            activity.Create();
            return activity;
        }
    }

    public class Activity : Context
    {
        private View contentView;

        public string Title { get; set; }

        public bool IsFinishing { get; private set; }

        // host side: the request code of the last activity started for a result
        public int ResultRequestCode { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create()
        {
            this.OnCreate(null);
        }

        public void SetContentView(int layoutResID)
        {
            this.contentView = this.Inflate(XElement.Load(Resources.PathOf("layout", this.Resources.NameOf("Layout", layoutResID))));
        }

        public T FindViewById<T>(int id) where T : View
        {
            return this.contentView.FindViewById<T>(id);
        }

        public virtual void OnBackPressed()
        {
            this.Finish();
        }

        public void Finish()
        {
            // Unlike Android, finishing only sets the flag and logs; no pause, stop or destroy
            // callback follows.
            this.IsFinishing = true;
            Application.Shown.Add("finished");
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Unlike Android, nothing is launched: the request code is only kept for a later
            // DeliverResult from the host side.
            this.ResultRequestCode = requestCode;
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        // host side: the activity started for a result hands it back
        public void DeliverResult(int requestCode, Result resultCode, Intent data)
        {
            this.OnActivityResult(requestCode, resultCode, data);
        }

        private View Inflate(XElement element)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var type = typeof(View).Assembly.GetTypes().Single(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type);
            view.Context = this;
            var id = (string)element.Attribute(android + "id");
            view.Id = id == null ? 0 : this.Resources.GetIdentifier(id.Split('/')[1], "id", null);
            view.Visibility = Enum.Parse<ViewStates>((string)element.Attribute(android + "visibility") ?? "visible", true);
            if (view is Android.Widget.TextView textView)
            {
                textView.Text = (string)element.Attribute(android + "text");
            }
            view.children.AddRange(element.Elements().Select(this.Inflate));
            return view;
        }
    }
}

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Core.SplashScreen
{
    public sealed class SplashScreen
    {
        public static SplashScreen InstallSplashScreen(Android.App.Activity activity)
        {
            // Unlike AndroidX, which sets up the splash screen on the activity, this stub ignores
            // the activity and returns a bare instance.
            return new SplashScreen();
        }
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0, Gone = 8
    }

    public class View : Java.Lang.Object
    {
        internal readonly List<View> children = new List<View>();

        public int Id { get; set; }

        public Context Context { get; internal set; }

        public ViewStates Visibility { get; set; }

        public float Alpha { get; set; } = 1f;

        public T FindViewById<T>(int id) where T : View
        {
            return this.Id == id ? (T)this : this.children.Select(child => child.FindViewById<T>(id)).FirstOrDefault(found => found != null);
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Long = 1
    }

    public class FrameLayout : View
    {
    }

    public class LinearLayout : View
    {
    }

    public class TextView : View
    {
        public string Text { get; set; }
    }

    public class Button : TextView
    {
        public event EventHandler Click;

        public bool PerformClick()
        {
            this.Click?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }

    public class Toast : Java.Lang.Object
    {
        private string text;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // Context and duration are ignored, and Show logs the text instead of displaying it.
            return new Toast { text = text };
        }

        public void Show()
        {
            Application.Shown.Add("toast: " + this.text);
        }
    }
}

namespace Android.Webkit
{
    public enum CacheModes
    {
        Normal = 0
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest
    {
        bool IsForMainFrame { get; }

        Android.Net.Uri Url { get; }
    }

    public class DownloadEventArgs : EventArgs
    {
    }

    public class SslErrorHandler : Java.Lang.Object
    {
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public CacheModes CacheMode { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            return false;
        }

        [Obsolete]
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }

        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            return false;
        }

        public class FileChooserParams : Java.Lang.Object
        {
            public Intent CreateIntent()
            {
                return new Intent("android.intent.action.GET_CONTENT");
            }
        }
    }

    public class WebView : View
    {
        private readonly List<string> history = new List<string>();
        private int current = -1;
        private WebViewClient client;
        private WebChromeClient chromeClient;

        public event EventHandler<DownloadEventArgs> Download;

        public WebSettings Settings { get; } = new WebSettings();

        public string Url => this.current < 0 ? null : this.history[this.current];

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public void SetWebChromeClient(WebChromeClient client)
        {
            this.chromeClient = client;
        }

        public void LoadUrl(string url)
        {
            // Loads nothing. Unlike Android's asynchronous WebView, each load, reload or back step
            // logs the URL and reports progress 100 at once, so the chrome client's callback runs
            // before the call returns. It also needs SetWebChromeClient called first, where
            // Android works without one.
            this.current++;
            this.history.RemoveRange(this.current, this.history.Count - this.current);
            this.history.Add(url);
            this.Loaded();
        }

        public void Reload()
        {
            this.Loaded();
        }

        public bool CanGoBack()
        {
            return this.current > 0;
        }

        public void GoBack()
        {
            this.current--;
            this.Loaded();
        }

        private void Loaded()
        {
            Application.Shown.Add("load: " + this.Url);
            this.chromeClient.OnProgressChanged(this, 100);
        }

        // host side: a link on the page is tapped
        public void Tap(string url)
        {
            if (!this.client.ShouldOverrideUrlLoading(this, new Request { IsForMainFrame = true, Url = Android.Net.Uri.Parse(url) }))
            {
                this.LoadUrl(url);
            }
        }

        // host side: the engine reports an SSL error for the page that is showing, then the page complete
        public void ReportSslError()
        {
            this.client.OnReceivedSslError(this, new SslErrorHandler(), new SslError());
            this.chromeClient.OnProgressChanged(this, 100);
        }

        // host side: the page's file input asks for a file
        public void ClickFileInput()
        {
            this.chromeClient.OnShowFileChooser(this, new FilePathCallback(), new WebChromeClient.FileChooserParams());
        }

        private class FilePathCallback : Java.Lang.Object, IValueCallback
        {
            public void OnReceiveValue(Java.Lang.Object value)
            {
                Application.Shown.Add("upload: " + (value == null ? "null" : string.Join(" ", value.array.Cast<object>())));
            }
        }

        private class Request : IWebResourceRequest
        {
            public bool IsForMainFrame { get; set; }

            public Android.Net.Uri Url { get; set; }
        }
    }
}
