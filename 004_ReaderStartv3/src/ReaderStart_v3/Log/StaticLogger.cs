/*
 * Forwards log calls to NLog, looking the logger up by name on every call, either from a given
 * string or from a type's full name. One method picks the level from an enum at run time, while
 * the others fix the level in their name; the error and fatal ones also accept an exception
 * object. The class holds no state of its own, so all configuration and output come from NLog.
 */
using System;
using NLog;

namespace ReaderStartV3.Log
{
    public static class StaticLogger
    {
        /// <summary>
        /// Ordered from least to most severe; Log maps each member to the NLog method of the same
        /// name.
        /// </summary>
        public enum EnumLogLevel
        {
            Trace,
            Debug,
            Info,
            Warn,
            Error,
            Fatal
        }


        #region Log(EnumLogLevel logLevel, string name, string message)
        public static void Log(EnumLogLevel logLevel, string name, string message)
        {
            // A value outside the six members matches no case, so nothing is logged.
            switch (logLevel)
            {
                case EnumLogLevel.Trace:
                    LogManager.GetLogger(name).Trace(message);
                    break;
                case EnumLogLevel.Debug:
                    LogManager.GetLogger(name).Debug(message);
                    break;
                case EnumLogLevel.Info:
                    LogManager.GetLogger(name).Info(message);
                    break;
                case EnumLogLevel.Warn:
                    LogManager.GetLogger(name).Warn(message);
                    break;
                case EnumLogLevel.Error:
                    LogManager.GetLogger(name).Error(message);
                    break;
                case EnumLogLevel.Fatal:
                    LogManager.GetLogger(name).Fatal(message);
                    break;
            }
        }
        #endregion


        #region LogTrace
        /// <summary>
        /// The type's full name includes its namespace, so NLog rules written for a namespace also
        /// cover this logger.
        /// </summary>
        public static void LogTrace(Type declaringType, string message)
        {
            // A null type throws on FullName before anything reaches NLog.
            LogManager.GetLogger(declaringType.FullName).Trace(message);
        }

        public static void LogTrace(string name, string message)
        {
            LogManager.GetLogger(name).Trace(message);
        }
        #endregion

        #region LogDebug
        public static void LogDebug(Type declaringType, string message)
        {
            LogManager.GetLogger(declaringType.FullName).Debug(message);
        }

        public static void LogDebug(string name, string message)
        {
            LogManager.GetLogger(name).Debug(message);
        }
        #endregion

        #region LogInfo
        public static void LogInfo(Type declaringType, string message)
        {
            LogManager.GetLogger(declaringType.FullName).Info(message);
        }

        public static void LogInfo(string name, string message)
        {
            LogManager.GetLogger(name).Info(message);
        }
        #endregion

        #region LogWarn ;-)
        public static void LogWarn(Type declaringType, string message)
        {
            LogManager.GetLogger(declaringType.FullName).Warn(message);
        }

        public static void LogWarn(string name, string message)
        {
            LogManager.GetLogger(name).Warn(message);
        }
        #endregion

        #region LogError
        public static void LogError(Type declaringType, string message)
        {
            LogManager.GetLogger(declaringType.FullName).Error(message);
        }

        public static void LogError(string name, string message)
        {
            LogManager.GetLogger(name).Error(message);
        }

        /// <summary>
        /// The exception is passed to NLog as the only argument, with no separate message text.
        /// </summary>
        public static void LogError(Type declaringType, Exception exception)
        {
            LogManager.GetLogger(declaringType.FullName).Error(exception);
        }

        public static void LogError(string name, Exception exception)
        {
            LogManager.GetLogger(name).Error(exception);
        }
        #endregion

        #region LogFatal
        public static void LogFatal(Type declaringType, string message)
        {
            LogManager.GetLogger(declaringType.FullName).Fatal(message);
        }

        public static void LogFatal(string name, string message)
        {
            LogManager.GetLogger(name).Fatal(message);
        }

        /// <summary>
        /// Same as the exception overload of LogError, but at the Fatal level.
        /// </summary>
        public static void LogFatal(Type declaringType, Exception exception)
        {
            LogManager.GetLogger(declaringType.FullName).Fatal(exception);
        }

        public static void LogFatal(string name, Exception exception)
        {
            LogManager.GetLogger(name).Fatal(exception);
        }
        #endregion
    }
}
