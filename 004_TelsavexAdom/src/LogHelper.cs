/*
 * Wraps one shared NLog Logger behind static methods for error, warning, info, debug and trace
 * messages. The static constructor builds a size-archived file target from SettingsManager.Logging
 * before any method runs. If that setup throws, it falls back to trace-level logging into log.txt
 * and records the setup exception there. All public methods write through the logger field, so
 * output goes to whichever configuration succeeded.
 */
using System;
using System.Diagnostics;
using System.Text;
using NLog;
using NLog.Config;
using NLog.Conditions;
using NLog.Filters;
using NLog.Layouts;
using NLog.Targets;
using Telsavex.ADOM.Common;

namespace Telsavex.ADOM.Common
{
    public static class LogHelper
    {
        static LogHelper()
        {
            try
            {
                InitializeLoggerSettings();
            }
            catch (Exception e)
            {
                SimpleConfigurator.ConfigureForFileLogging("log.txt", LogLevel.Trace);
                logger = LogManager.GetLogger("log.txt");
                LogError(e);
            }
        }

        /// <summary>
        /// Assigned by InitializeLoggerSettings or by the fallback in the static constructor, and
        /// read by the public methods without a null check.
        /// </summary>
        static Logger logger;

        private static void InitializeLoggerSettings()
        {
            var target = new FileTarget();
            target.Name = "Logger";
            target.Layout = SettingsManager.Logging.LoggingMessageTemplate;

            target.FileName = SettingsManager.Logging.LogFileLocation;
            target.ArchiveFileName = SettingsManager.Logging.LogArchiveFilesLocation;
            // MaxLogSize is scaled by 1024, so a setting of 512 archives the file once it passes
            // 524288 bytes.
            target.ArchiveAboveSize = SettingsManager.Logging.MaxLogSize * 1024;
            target.ArchiveNumbering = ArchiveNumberingMode.Sequence;
            target.MaxArchiveFiles = SettingsManager.Logging.MaxNumberOfLogFiles;

            LogLevel level;
            try
            {
                // An unrecognised or null level name makes FromString throw, and the level then
                // drops to Trace so nothing is filtered.
                level = LogLevel.FromString(SettingsManager.Logging.LoggingLevel);
            }
            catch (Exception)
            {
                level = LogLevel.Trace;
            }

            target.ConcurrentWrites = false;

            // This replaces the whole NLog configuration with this single target at the chosen
            // minimum level.
            SimpleConfigurator.ConfigureForTargetLogging(target, level);

            logger = LogManager.GetLogger("Logger");
        }

        public static void LogError(Exception exceptionToLog)
        {
            LogError(exceptionToLog, null);
        }

        public static void LogError(Exception exceptionToLog, string additionalInformation)
        {
            // A null exception becomes a warning carrying only additionalInformation.
            if (exceptionToLog == null)
            {
                LogWarning(additionalInformation);
                return;
            }

            StringBuilder messageBuilder = new StringBuilder();
            
            if (!string.IsNullOrEmpty(additionalInformation))
            {
                messageBuilder.AppendLine(additionalInformation);
            }

            // Walks the InnerException chain outermost first, so an exception wrapping one inner
            // exception yields two information blocks.
            for (Exception ex = exceptionToLog; ex != null; ex = ex.InnerException)
            {
                messageBuilder.AppendLine();
                messageBuilder.AppendLine("******** Exception Information *********");
                messageBuilder.AppendLine("Stack Trace : " + ex.StackTrace);
                messageBuilder.AppendLine("Target : " + ex.TargetSite);
                messageBuilder.AppendLine("Message : " + ex.Message);
                messageBuilder.AppendLine("******** End Of Exception Information *********");
            }

            logger.ErrorException(messageBuilder.ToString(), exceptionToLog);

        }

        public static void LogWarning(string warningText)
        {
            logger.Warn(warningText);
        }

        public static void LogForTestingPurposes(string message)
        {
            logger.Debug(message);
        }

        public static void LogClassFailure(string className, string msg)
        {
            // For example, className "Parser" with msg "bad input" logs "Parser encountered a
            // problem:" followed by a newline and "bad input".
            LogWarning(className + " encountered a problem:" + Environment.NewLine + msg);
        }

        public static void LogUserNotification(string message)
        {
            logger.Info(message);
        }

        public static void Trace(string message)
        {
            logger.Trace(message);
        }

        public static void LogVerboseInformation(string message)
        {
            logger.Info(message);
        }

        public static void LogVerboseInformation(Exception ex, string message)
        {
            // The error entry is written only when Info is enabled; at a configured level of Warn,
            // it is skipped.
            if (logger.IsInfoEnabled)
            {
                LogError(ex, message);
            }
        }

        public static void LogVerboseInformation(Exception ex)
        {
            // The empty string adds no header line, because LogError skips null or empty
            // additionalInformation.
            LogVerboseInformation(ex, string.Empty);
        }
    }
}
