/*
 * Adapts Android WebView and Button events to F# function values, with each class holding the
 * captured values one function needs. Attacher and detacher pairs add or remove a delegate on a
 * Button's Click or a WebView's Download event, and the factories turn a curried F# callback
 * taking a sender and then the event args into that delegate through a small invoker object. The
 * retry and restart handlers, and the URL filters, forward their captured MainActivity, WebView,
 * client or URI to methods on the activity. Two static fields hold a pending WebView and
 * file-chooser callback pair and a request code.
 */
using System;
using Android.Webkit;
using Android.Widget;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace App.WebViewBindings {
  internal static partial class WebViewHelpers {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static FSharpOption<global::System.Tuple<global::Android.Webkit.WebView, global::Android.Webkit.IValueCallback>> PendingFileCallback = null;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int RequestCode = 0;

    [Serializable]
    internal sealed class UrlMatchFilter : FSharpFunc<global::Android.Net.Uri, bool> {
      /// <summary>
      /// There is no constructor, so both fields must be assigned before Invoke runs, or the call
      /// on a null activity throws.
      /// </summary>
      public Ellalor.Ssp.Android.MainActivity @this;
      public System.Uri sspUrl;
      public override bool Invoke(global::Android.Net.Uri candidateUrl) {
        // Passes the captured URI and the candidate to the activity's check and returns its answer
        // unchanged.
        return @this.isSspUrl(sspUrl, candidateUrl);
      }
    }

    [Serializable]
    internal sealed class UrlMatchFilterCopy : FSharpFunc<global::Android.Net.Uri, bool> {
      /// <summary>
      /// Behaves the same as UrlMatchFilter, with the same need to set both fields before Invoke.
      /// </summary>
      public Ellalor.Ssp.Android.MainActivity @this;
      public System.Uri sspUrl;
      public override bool Invoke(global::Android.Net.Uri candidateUrl) {
        return @this.isSspUrl(sspUrl, candidateUrl);
      }
    }

    [Serializable]
    internal sealed class ButtonClickAttacher : FSharpFunc<EventHandler, Unit> {
      public Button eventTarget;
      internal ButtonClickAttacher(Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke(EventHandler eventDelegate) {
        // Subscribes the given delegate and returns null, which is F# unit.
        eventTarget.Click += eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class ButtonClickDetacher : FSharpFunc<EventHandler, Unit> {
      public Button eventTarget;
      internal ButtonClickDetacher(Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke(EventHandler eventDelegate) {
        // Delegate removal needs a delegate equal to the one added, meaning the same target object
        // and method. Two handlers made by separate factory calls have different invoker targets,
        // so passing a new one here leaves the first attached.
        eventTarget.Click -= eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class ObjectArgsEventInvoker {
      public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;
      public ObjectArgsEventInvoker(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
        this.callback = callback;
      }
      internal void Invoke(object sender, EventArgs args) {
        // InvokeFast applies the curried callback to both arguments in one call. If the callback
        // is an optimized two-argument closure, this skips building the intermediate function.
        // Otherwise it applies the sender first and then the args.
        FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, args);
      }
    }

    [Serializable]
    internal sealed class ObjectArgsEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler> {
      internal ObjectArgsEventHandlerFactory() {
      }
      public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
        // Each call wraps the callback in a new invoker, so two calls with the same callback give
        // delegates that do not compare equal. Keep the returned delegate if it must later be
        // detached.
        return new EventHandler(new ObjectArgsEventInvoker(callback).Invoke);
      }
      /// <summary>
      /// The factory captures nothing, so this one shared instance serves every caller.
      /// </summary>
      internal static readonly ObjectArgsEventHandlerFactory Instance = new ObjectArgsEventHandlerFactory();
    }

    [Serializable]
    internal sealed class RetryOnEventHandler : FSharpFunc<EventArgs, Unit> {
      public Ellalor.Ssp.Android.MainActivity @this;
      public WebView webView;
      public Ellalor.Ssp.Android.WebViewClientImpl webViewClientImpl;
      public override Unit Invoke(EventArgs args) {
        // Ignores the event args and asks the activity to retry with the captured WebView and
        // client. All three fields must be set first.
        @this.retry(webView, webViewClientImpl);
        return null;
      }
    }

    [Serializable]
    internal sealed class ButtonClickAttacherCopy : FSharpFunc<EventHandler, Unit> {
      public Button eventTarget;
      internal ButtonClickAttacherCopy(Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke(EventHandler eventDelegate) {
        // Subscribes the delegate to Click, just as ButtonClickAttacher does.
        eventTarget.Click += eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class ButtonClickDetacherCopy : FSharpFunc<EventHandler, Unit> {
      public Button eventTarget;
      internal ButtonClickDetacherCopy(Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke(EventHandler eventDelegate) {
        // Needs the same delegate instance that was attached, for the reason given at
        // ButtonClickDetacher.
        eventTarget.Click -= eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class ObjectArgsEventInvokerCopy {
      public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;
      public ObjectArgsEventInvokerCopy(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
        this.callback = callback;
      }
      internal void Invoke(object sender, EventArgs args) {
        // Same two-argument application as ObjectArgsEventInvoker.
        FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, args);
      }
    }

    [Serializable]
    internal sealed class ObjectArgsEventHandlerFactoryCopy : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler> {
      internal ObjectArgsEventHandlerFactoryCopy() {
      }
      public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
        // Builds a new invoker per call, so keep the result for later removal.
        return new EventHandler(new ObjectArgsEventInvokerCopy(callback).Invoke);
      }
      internal static readonly ObjectArgsEventHandlerFactoryCopy Instance = new ObjectArgsEventHandlerFactoryCopy();
    }

    [Serializable]
    internal sealed class RetryOnEventHandlerCopy : FSharpFunc<EventArgs, Unit> {
      public Ellalor.Ssp.Android.MainActivity @this;
      public WebView webView;
      public Ellalor.Ssp.Android.WebViewClientImpl webViewClientImpl;
      public override Unit Invoke(EventArgs args) {
        // Forwards to the activity's retry method with the captured WebView and client, ignoring
        // the args.
        @this.retry(webView, webViewClientImpl);
        return null;
      }
    }

    [Serializable]
    internal sealed class ButtonClickAttacherTwo : FSharpFunc<EventHandler, Unit> {
      public Button eventTarget;
      internal ButtonClickAttacherTwo(Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke(EventHandler eventDelegate) {
        // Subscribes the delegate to Click and returns unit.
        eventTarget.Click += eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class ButtonClickDetacherTwo : FSharpFunc<EventHandler, Unit> {
      public Button eventTarget;
      internal ButtonClickDetacherTwo(Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke(EventHandler eventDelegate) {
        // Removes only a delegate equal to the one attached.
        eventTarget.Click -= eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class ObjectArgsEventInvokerTwo {
      public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;
      public ObjectArgsEventInvokerTwo(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
        this.callback = callback;
      }
      internal void Invoke(object sender, EventArgs args) {
        // Applies the curried callback to sender and args in one call.
        FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, args);
      }
    }

    [Serializable]
    internal sealed class ObjectArgsEventHandlerFactoryTwo : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler> {
      internal ObjectArgsEventHandlerFactoryTwo() {
      }
      public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
        // Builds a new invoker per call, so each returned delegate is distinct.
        return new EventHandler(new ObjectArgsEventInvokerTwo(callback).Invoke);
      }
      internal static readonly ObjectArgsEventHandlerFactoryTwo Instance = new ObjectArgsEventHandlerFactoryTwo();
    }

    [Serializable]
    internal sealed class RestartOnEventHandler : FSharpFunc<EventArgs, Unit> {
      public Ellalor.Ssp.Android.MainActivity @this;
      public WebView webView;
      public Ellalor.Ssp.Android.WebViewClientImpl webViewClientImpl;
      public override Unit Invoke(EventArgs args) {
        // Unlike the retry handlers, this calls the activity's restart method with the captured
        // WebView and client, and it ignores the args.
        @this.restart(webView, webViewClientImpl);
        return null;
      }
    }

    [Serializable]
    internal sealed class DownloadHandlerAttacher : FSharpFunc<EventHandler<DownloadEventArgs>, Unit> {
      public WebView webView;
      internal DownloadHandlerAttacher(WebView webView) {
        this.webView = webView;
      }
      public override Unit Invoke(EventHandler<DownloadEventArgs> eventDelegate) {
        // Adds the delegate to the WebView's Download event. The paired detacher must get the same
        // delegate instance to remove it.
        webView.Download += eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class DownloadHandlerDetacher : FSharpFunc<EventHandler<DownloadEventArgs>, Unit> {
      public WebView webView;
      internal DownloadHandlerDetacher(WebView webView) {
        this.webView = webView;
      }
      public override Unit Invoke(EventHandler<DownloadEventArgs> eventDelegate) {
        // Removes the delegate from Download. A delegate not currently attached leaves the event
        // unchanged.
        webView.Download -= eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class DownloadArgsEventInvoker {
      public FSharpFunc<object, FSharpFunc<DownloadEventArgs, Unit>> callback;
      public DownloadArgsEventInvoker(FSharpFunc<object, FSharpFunc<DownloadEventArgs, Unit>> callback) {
        this.callback = callback;
      }
      internal void Invoke(object sender, DownloadEventArgs args) {
        // Applies the curried download callback to sender and args together, with the same fast
        // path as the EventArgs invokers.
        FSharpFunc<object, DownloadEventArgs>.InvokeFast<Unit>(callback, sender, args);
      }
    }

    [Serializable]
    internal sealed class DownloadArgsEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<DownloadEventArgs, Unit>>, EventHandler<DownloadEventArgs>> {
      internal DownloadArgsEventHandlerFactory() {
      }
      public override EventHandler<DownloadEventArgs> Invoke(FSharpFunc<object, FSharpFunc<DownloadEventArgs, Unit>> callback) {
        // Wraps each callback in a new DownloadArgsEventInvoker, so the returned delegates differ
        // between calls.
        return new EventHandler<DownloadEventArgs>(new DownloadArgsEventInvoker(callback).Invoke);
      }
      internal static readonly DownloadArgsEventHandlerFactory Instance = new DownloadArgsEventHandlerFactory();
    }

    [Serializable]
    internal sealed partial class DownloadArgsIdentity : FSharpFunc<DownloadEventArgs, Unit> {
      internal DownloadArgsIdentity() {
      }
      /// <summary>
      /// Discards the download args and returns unit, so using it as a handler body does nothing.
      /// </summary>
      public override Unit Invoke(DownloadEventArgs args) {
        return null;
      }
      internal static readonly DownloadArgsIdentity Instance = new DownloadArgsIdentity();
    }
  }
}
