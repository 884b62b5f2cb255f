// Stand-in of the XLabs.Forms controls: HybridWebView holds its Uri and the callbacks its page may
// call, and raises its events; the phone stand-in's web engine loads pages and runs scripts
// through the two static events. ExtendedEntry and ExtendedEditor are the plain Forms controls.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class HybridWebView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(HybridWebView),
            propertyChanged: (view, oldValue, newValue) => LoadRequested?.Invoke(view, EventArgs.Empty));

        /// <summary>Raised with the view as sender whenever its Uri is set.</summary>
        public static event EventHandler LoadRequested;

        /// <summary>Raised with the view as sender for each function call or script sent to the page.</summary>
        public static event EventHandler<JavaScriptEventArgs> JavaScriptRequested;

        readonly Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();

        public event EventHandler LeftSwipe;
        public event EventHandler RightSwipe;
        public event EventHandler LoadFinished;

        public Uri Uri
        {
            get => (Uri)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }

        public void RegisterCallback(string name, Action<string> action) => callbacks[name] = action;

        public bool RemoveCallback(string name) => callbacks.Remove(name);

        public bool RemoveNativeFunction(string name) => callbacks.Remove(name);

        public void CallJsFunction(string funcName, params object[] parameters) =>
            JavaScriptRequested?.Invoke(this, new JavaScriptEventArgs(funcName, parameters, null));

        public void InjectJavaScript(string script) =>
            JavaScriptRequested?.Invoke(this, new JavaScriptEventArgs(null, null, script));

        /// <summary>What the page's script does with Native(name, data): runs the callback if one is registered.</summary>
        public bool TryCallback(string name, string data)
        {
            if (!callbacks.TryGetValue(name, out var action))
                return false;
            action(data);
            return true;
        }

        public void OnLoadFinished() => LoadFinished?.Invoke(this, EventArgs.Empty);

        public void OnLeftSwipe() => LeftSwipe?.Invoke(this, EventArgs.Empty);

        public void OnRightSwipe() => RightSwipe?.Invoke(this, EventArgs.Empty);
    }

    public class JavaScriptEventArgs : EventArgs
    {
        public JavaScriptEventArgs(string function, object[] parameters, string script)
        {
            Function = function;
            Parameters = parameters;
            Script = script;
        }

        public string Function { get; }
        public object[] Parameters { get; }
        public string Script { get; }
    }

    public class ExtendedEntry : Entry
    {
        public Font Font { get; set; }
        public bool HasBorder { get; set; }
    }

    public class ExtendedEditor : Editor { }
}
