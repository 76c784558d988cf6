// The start: does the launcher's and the device's part through the stand-in in stubs/, reads one command a line
// from standard input and prints what the device shows after the start and after each command.
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Ellalor.Ssp.Android;

var activity = Application.Launch(typeof(MainActivity).Assembly);
var webView = activity.FindViewById<WebView>(Resource.Id.sg_ssp_web_view_main);
Print();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words[0])
    {
        case "tap":
            webView.Tap(words[1]);
            break;
        case "back":
            activity.OnBackPressed();
            break;
        case "press":
            // Takes a pane name and a button name, both looked up by identifier name, so "press
            // sg_ssp_error_pane sg_ssp_button_restart1" clicks that button inside that pane.
            activity.FindViewById<View>(Id(words[1])).FindViewById<Button>(Id(words[2])).PerformClick();
            break;
        case "ssl-error":
            webView.ReportSslError();
            break;
        case "upload":
            webView.ClickFileInput();
            if (words.Length > 1)
            {
                activity.DeliverResult(activity.ResultRequestCode, Result.Ok, new Intent { Data = Android.Net.Uri.Parse("file://" + words[1]) });
            }
            else
            {
                activity.DeliverResult(activity.ResultRequestCode, Result.Canceled, null);
            }
            break;
        default:
            Console.WriteLine("unknown command: " + words[0]);
            break;
    }
    Print();
}

void Print()
{
    Application.Shown.ForEach(Console.WriteLine);
    Application.Shown.Clear();
    Console.WriteLine("title: " + activity.Title);
    Console.WriteLine("url: " + webView.Url);
    Console.WriteLine($"web view: {State(webView)}, alpha {webView.Alpha.ToString(CultureInfo.InvariantCulture)}");
    Console.WriteLine("progress pane: " + State(activity.FindViewById<View>(Resource.Id.sg_ssp_progress_pane)));
    var errorPane = activity.FindViewById<View>(Resource.Id.sg_ssp_error_pane);
    Console.WriteLine("error pane: " + State(errorPane));
    if (errorPane.Visibility == ViewStates.Visible)
    {
        Console.WriteLine("error: " + errorPane.FindViewById<TextView>(Resource.Id.sg_ssp_error_text).Text);
    }
    Console.WriteLine();
}

int Id(string name) => activity.Resources.GetIdentifier(name, "id", null);

string State(View view) => view.Visibility.ToString().ToLowerInvariant();
