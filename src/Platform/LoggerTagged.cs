/*
 * Prefixes each message with a bracketed tag and passes it on to the shared logger from Locator,
 * keeping the call's level. Because Locator.Logger is looked up on each call, tagged output goes
 * wherever that logger sends it.
 */
using System;
using UnityEngine;

namespace Platform {
    public class LoggerTagged : ILogger {
        private readonly string prefix;

        public LoggerTagged(string tag) {
            // A tag "Save" gives the prefix "[Save] ", the trailing space separating it from the
            // message.
            prefix = string.Format("[{0}] ", tag);
        }

        public void Log(string message) {
            Locator.Logger.Log(prefix + message);
        }

        public void LogFormat(string format, params object[] args) {
            // The prefix becomes part of the format string, so a tag must not contain braces or it
            // would be read as a placeholder.
            Locator.Logger.LogFormat(prefix + format, args);
        }

        public void LogWarn(string message) {
            Locator.Logger.LogWarn(prefix + message);
        }

        public void LogWarnFormat(string format, params object[] args) {
            Locator.Logger.LogWarnFormat(prefix + format, args);
        }

        public void LogError(string message) {
            Locator.Logger.LogError(prefix + message);
        }

        public void LogErrorFormat(string format, params object[] args) {
            Locator.Logger.LogErrorFormat(prefix + format, args);
        }

        public void LogException(Exception e) {
            // Only the exception's type name and message are passed on, at error level; for an
            // IOException "Disk full" the line reads "[tag] IOException: Disk full", with no stack
            // trace.
            LogErrorFormat("{0}: {1}", e.GetType().Name, e.Message);
        }

        public void Assert(bool assert, string message) {
            Locator.Logger.Assert(assert, prefix + message);
        }

        public void AssertFormat(bool assert, string format, params object[] args) {
            Locator.Logger.AssertFormat(assert, prefix + format, args);
        }
    }
}
