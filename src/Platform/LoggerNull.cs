/*
 * Satisfies ILogger while discarding every log, warning, error, exception and assert call, so
 * nothing reaches Unity's console.
 */
using System;
using UnityEngine;

namespace Platform {
    public class LoggerNull : ILogger {
        public void Log(string message) {
        }

        public void LogFormat(string format, params object[] args) {
        }

        public void LogWarn(string message) {
        }

        public void LogWarnFormat(string format, params object[] args) {
        }

        public void LogError(string message) {
        }

        public void LogErrorFormat(string format, params object[] args) {
        }

        /// <summary>
        /// Exceptions are dropped as well, so code given this logger loses its error reports.
        /// </summary>
        public void LogException(Exception e) {
        }

        public void Assert(bool assert, string message) {
            // NOSONAR
        }

        public void AssertFormat(bool assert, string format, params object[] args) {
            // NOSONAR
        }
    }
}
