/*
 * Creates a persistent object before the first scene loads. It records every Unity log message
 * with its real time and frame number for the whole session. Holding exactly four fingers on the
 * screen copies the full log, with a header, to the clipboard through UniClipboard, at most once
 * every four seconds. A lock guards the list shared by the log callback and the dump.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Galsavel.LogCapture
{
    public sealed class LogCapture : MonoBehaviour
    {
        private struct LogEntry
        {
            public float Timestamp;
            public int FrameNumber;
            public LogType Type;
            public string Message;
            public string StackTrace;
        };

        private const float COOLDOWN = 4f;

        private float _postCooldown;
        private readonly List<LogEntry> _log = new List<LogEntry>();
        private object _lock = new object();

        [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Install()
        {
            var go = new GameObject("LogCapture");
            DontDestroyOnLoad(go);
            go.AddComponent<LogCapture>();
        }

        private void Awake()
        {
            Application.logMessageReceived += OnLogMessage;
        }

        private void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            lock (_lock)
            {
                LogEntry entry = new LogEntry();
                entry.Type = type;
                entry.FrameNumber = Time.frameCount;
                entry.Timestamp = Time.realtimeSinceStartup;
                entry.Message = condition;
                // Stack traces are kept only for errors, asserts and exceptions; plain logs and
                // warnings drop them.
                if (type != LogType.Log && type != LogType.Warning)
                    entry.StackTrace = stackTrace;
                _log.Add(entry);
            }
        }

        private void CopyLogToClipboard()
        {
            var text = new StringBuilder();

            lock (_lock)
            {
                text.AppendFormat("---- Dump log from: {0} version {1} timestamp: {2}\n", Application.productName, Application.version, System.DateTime.Now.ToLocalTime());
                foreach (var entry in _log)
                {
                    // The timestamp is printed with two decimals, so 12.3456 prints as 12.35.
                    text.AppendFormat("[{0} {1:0.00} ({2})]: {3}\n", entry.Type, entry.Timestamp, entry.FrameNumber, entry.Message);
                    if (!string.IsNullOrEmpty(entry.StackTrace))
                    {
                        text.AppendLine("------ Stack trace: -----");
                        text.AppendLine(entry.StackTrace);
                    }
                }
            }
            // The clipboard call is made after the lock is released, once the whole text has been
            // built.
            UniClipboard.SetText(text.ToString());
        }

        private void LateUpdate()
        {
            // Unscaled time lets the cooldown run out even when the game's time scale is 0.
            if (_postCooldown > 0f)
                _postCooldown -= Time.unscaledDeltaTime;

            // While four fingers stay down, the log is copied again every 4 seconds.
            if (_postCooldown <= 0f && Input.touchCount == 4)
            {
                _postCooldown = COOLDOWN;
                CopyLogToClipboard();
            }
        }
    }
}
