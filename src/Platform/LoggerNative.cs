/*
 * Forwards each log call to the matching Unity Debug method, keeping its level and its format
 * arguments. The two assert methods do nothing, so a false condition is neither logged nor
 * stopped.
 */
using System;
using UnityEngine;

namespace Platform {
    public class LoggerNative : ILogger {
        public void Log(string message) {
            Debug.Log(message);
        }

        public void LogFormat(string format, params object[] args) {
            Debug.LogFormat(format, args);
        }

        public void LogWarn(string message) {
            Debug.LogWarning(message);
        }

        public void LogWarnFormat(string format, params object[] args) {
            Debug.LogWarningFormat(format, args);
        }

        public void LogError(string message) {
            Debug.LogError(message);
        }

        public void LogErrorFormat(string format, params object[] args) {
            Debug.LogErrorFormat(format, args);
        }

        /// <summary>
        /// Unity logs the exception itself, stack trace included, unlike LoggerTagged which passes
        /// on only the type name and message.
        /// </summary>
        public void LogException(Exception e) {
            Debug.LogException(e);
        }

        public void Assert(bool assert, string message) {
            // NOSONAR
        }

        public void AssertFormat(bool assert, string format, params object[] args) {
            // NOSONAR
        }
    }
}
