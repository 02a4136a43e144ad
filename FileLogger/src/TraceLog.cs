/*
 * Exposes one process-wide FileLog through static members, so callers can log without holding a
 * logger instance. The static constructor creates that FileLog from the trace log file name before
 * any member is first used. Every property and logging method then forwards to it. An instance
 * exists only to dispose the shared log, which ends it for every static caller.
 */
using System;

namespace FileLogger
{
    public class TraceLog : IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Shared by every static member below; the protected setter lets a derived class swap in a
        /// different FileLog, after which all forwarding goes to the new one.
        /// </summary>
        public static FileLog FileLog { get; protected set; }
        /// <summary>
        /// Read-only here, unlike the settings below.
        /// </summary>
        public static bool Enabled
        { get { return FileLog.Enabled; } }
        public static FileLog.LoggingLevel LogLevel
        {
            get { return FileLog.LogLevel; }
            set { FileLog.LogLevel = value; }
        }
        public static string FileName
        {
            get { return FileLog.FileName; }
            set { FileLog.FileName = value; }
        }
        public static int QueueServiceInterval
        {
            get { return FileLog.QueueServiceInterval; }
            set { FileLog.QueueServiceInterval = value; }
        }
        public static int MaximumLogSize
        {
            get { return FileLog.MaximumLogSize; }
            set { FileLog.MaximumLogSize = value; }
        }
        public static int MaximumLogHistory
        {
            get { return FileLog.MaximumLogHistory; }
            set { FileLog.MaximumLogHistory = value; }
        }
        public static bool UseRegistrySettings
        {
            get { return FileLog.UseRegistrySettings; }
            set { FileLog.UseRegistrySettings = value; }
        }
        public static bool CreateNewLog
        {
            get { return FileLog.CreateNewLog; }
            set { FileLog.CreateNewLog = value; }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Runs once, before the first static member access, so FileLog is set before any forwarder
        /// reads it.
        /// </summary>
        static TraceLog()
        {
            FileLog = new FileLog(LogValues.Paths.TraceLog_FileName);
        }

        #endregion


        /// <summary>
        /// Disposes the static FileLog rather than per-instance state, so one instance's Dispose
        /// affects all later static calls.
        /// </summary>
        public void Dispose()
        {
            FileLog.Dispose();
        }


        #region Public Methods
        public static void Info(string message)
        {
            FileLog.Info(message);
        }
        public static void Warning(string message)
        {
            FileLog.Warning(message);
        }
        public static void Error(string message)
        {
            FileLog.Error(message);
        }
        public static void Error(Exception ex)
        {
            FileLog.Error(ex);
        }
        public static void Error(string message, Exception ex)
        {
            FileLog.Error(message, ex);
        }
        public static void Detail(string message)
        {
            FileLog.Detail(message);
        }
        public static void Debug(string message)
        {
            FileLog.Debug(message);
        }

        /// <summary>
        /// Immediately flushes the log.  Used only in terminal processes, such as an applicaiton that is about to close itself
        /// down.  Very much discouraged unless you are using the Dispose() method to force flushing the log when the log class
        /// goes out-of-scope.
        /// </summary>
        public static void Flush()
        {
            FileLog.Flush();
        }

        #endregion
    }
}
