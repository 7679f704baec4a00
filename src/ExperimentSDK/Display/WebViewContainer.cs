/*
 * Turns text messages from a web view into callbacks by their leading keyword. A message may start
 * with ERROR or VOTE, in which case the rest of the text is passed on; with CLOSE or LOAD, which
 * raise a callback with no argument; with DEBUG, which is consumed; or with anything else, which
 * is logged as a warning.
 */
using UnityEngine;
namespace ExperimentSDK.Display
{
    internal sealed class WebViewContainer
    {
        private const string ERROR = "ERROR";
        private const string CLOSE = "CLOSE";
        private const string VOTE = "VOTE";
        private const string LOAD = "LOAD";
        private const string DEBUG = "DEBUG";
        
        public System.Action<string> OnWebViewError;
        public System.Action<string> OnWebViewVote;
        public System.Action OnWebViewClose;
        public System.Action OnWebViewLoad;

        public WebViewContainer()
        {
        }

        /// <summary>
        /// Prefixes are tested in a fixed order and only the first match is handled. A null msg
        /// throws at StartsWith.
        /// </summary>
        public void HandleMessage(string msg)
        {
            if (msg.StartsWith(ERROR, System.StringComparison.Ordinal))
            {
                // Strips only the keyword, so "ERRORtimeout" passes "timeout", and a bare "ERROR"
                // passes an empty string.
                var message = msg.Substring(ERROR.Length);
                OnWebViewError?.Invoke(message);
            }
            else if (msg.StartsWith(CLOSE, System.StringComparison.Ordinal))
            {
                OnWebViewClose?.Invoke();
            }
            else if (msg.StartsWith(VOTE, System.StringComparison.Ordinal))
            {
                var message = msg.Substring(VOTE.Length);
                OnWebViewVote?.Invoke(message);
            }
            else if (msg.StartsWith(LOAD, System.StringComparison.Ordinal))
            {
                OnWebViewLoad?.Invoke();
            }
            else if (msg.StartsWith(DEBUG, System.StringComparison.Ordinal))
            {
                var message = msg.Substring(DEBUG.Length);
            }
            else
            {
                // Unknown prefixes are not an error: the message is dropped after this warning.
                Debug.LogWarning("Handle invalid message: " + msg);
            }
        }
    }
}
