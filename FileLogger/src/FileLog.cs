using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace FileLogger
{
    public class FileLog : IDisposable
    {
        #region Constants, Structures, and Enumerations

        public enum LoggingLevel
        {
            NONE = 0,
            ERROR = 1,
            WARN = 2,
            INFO = 3,
            DETAIL = 4,
            DEBUG = 5,
            ALL = 9,
        }

        const int DEFAULT_MAX_LOGFILE_SIZE = 5242880; // 5MB (5 * 1024 * 1024)

        private class MessageItem
        {
            public string Message { get; set; }
            public LoggingLevel LoggingLevel { get; set; }
            public DateTime Timestamp { get; set; }
            public int ThreadId { get; set; }
        }

        #endregion


        #region Private Properties and Fields

        private bool _isDisposed = false;
        private bool _isTraceLogWrapped;
        private bool _createNewLog = false;

        private object _processPoliciesLock = new object();
        private ConcurrentQueue<MessageItem> _messageQueue = new ConcurrentQueue<MessageItem>();
        private int _checkStateInCount = 0;
        private string _filePath;
        private LoggingLevel _logLevel;

        private System.Timers.Timer _serviceQueueTimer;

        #endregion


        #region Public Properties

        public int QueueServiceInterval { get; set; } = 1000; // milliseconds = 1 second
        public bool Enabled
        { get { return (this.LogLevel > LoggingLevel.NONE); } }
        public LoggingLevel LogLevel
        {
            get { return _logLevel; }
            set
            {
                _logLevel = value;
                this.UseRegistrySettings = false;
            }
        }
        public string FileName
        {
            get { return _filePath; }
            set
            {
                var dir = Path.GetDirectoryName(value);
                var filename = Path.GetFileNameWithoutExtension(value);
                var ext = Path.GetExtension(value);
                if (string.IsNullOrWhiteSpace(ext))
                    ext = "txt";
                filename = Path.ChangeExtension(filename, ext);

                if (string.IsNullOrWhiteSpace(dir) || !Directory.Exists(dir))
                    dir = LogValues.Paths.LogsFolder;
                _filePath = Path.Combine(dir, filename);

                this.UseRegistrySettings = false;
                initializeLogger();
            }
        }

        // When triggered, and once set, it is reset to false after it processes the rotation policies.
        // If true, the log gets renamed/rotated before any further log's are written.  So, who ever sets
        // the property to true, probably wants to be the first log entry in the newly created log file.
        public bool CreateNewLog
        {
            get { return _createNewLog; }
            set
            {
                _createNewLog = value;
                processLogRetentionPolicy();
                _createNewLog = false;
            }
        }

        /// <summary>
        /// This property can have an impact on how much disk space is used.  The default value is 3, meaning that
        /// there can only be a total of 3 logs in existence at any given time.
        /// </summary>
        public int MaximumLogHistory { get; set; } = 3;

        /// <summary>
        /// The maximum log size before a new log is created.  The default value is 5MB (5 * 1024 * 1024). 
        /// NOTE: There will always be one file that exceeds this value.  When the limit is exceeded, a 
        /// new log is created, even if the current size of logs exceeds this value.
        /// </summary>
        public int MaximumLogSize { get; set; } = DEFAULT_MAX_LOGFILE_SIZE;

        /// <summary>
        /// Gets or sets a value indicating whether the log should be enabled using the registry to enable
        /// logging levels.
        /// </summary>
        public bool UseRegistrySettings { get; set; } = true;

        #endregion


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FileLog"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public FileLog(string fileName)
        {
            initializeLogger();
            this.FileName = fileName; // check path name, SetLogsFolder
            _isTraceLogWrapped = fileName == LogValues.Paths.TraceLog_FileName;
            getLogSettings();
            this.UseRegistrySettings = true; // the FileName setter above turned it off

            _serviceQueueTimer = new System.Timers.Timer();
            _serviceQueueTimer.AutoReset = false; // so that we can restart after the service
            _serviceQueueTimer.Interval = this.QueueServiceInterval;
            _serviceQueueTimer.Elapsed += serviceQueueTimer_Elapsed;
            _serviceQueueTimer.Start();
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Logs an informational message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Info(string message)
        {
            message = addMethodName(message);
            queueMessage(message, LoggingLevel.INFO);
        }
        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Warning(string message)
        {
            message = addMethodName(message);
            queueMessage(message, LoggingLevel.WARN);
        }
        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Error(string message)
        {
            message = addMethodName(message);
            queueMessage(message, LoggingLevel.ERROR);
        }
        public void Error(Exception ex)
        {
            string message = ex.Message;
            message = addMethodName(message);
            queueMessage(message, LoggingLevel.ERROR);
        }
        public void Error(string message, Exception ex)
        {
            message = message ?? string.Empty;
            message += string.Format("{0} - {1}{0}{2}", Environment.NewLine, ex.Message, ex.StackTrace);
            message = addMethodName(message);
            Error(message);
        }
        /// <summary>
        /// Logs a message related to details.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Detail(string message)
        {
            message = addMethodName(message);
            queueMessage(message, LoggingLevel.DETAIL);
        }
        /// <summary>
        /// Logs a debug message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Debug(string message)
        {
            message = addMethodName(message);
            queueMessage(message, LoggingLevel.DEBUG);
        }

        /// <summary>
        /// Immediately flushes the log.  Used only in terminal processes, such as an applicaiton that is about to close itself
        /// down.  Very much discouraged unless you are using the Dispose() method to force flushing the log when the log class
        /// goes out-of-scope.
        /// </summary>
        public void Flush()
        {
            processLogRetentionPolicy();
            serviceMessageQueue(updateStateNow: true);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, 
        /// or resetting unmanaged resources.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            if (_isDisposed == false)
            {
                Dispose(true);
            }
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="isDisposing">if set to <c>true</c> [is disposing].</param>
        private void Dispose(bool isDisposing)
        {
            if (_isDisposed == false)
            {
                _isDisposed = true;

                _serviceQueueTimer.Stop();
                _serviceQueueTimer.Dispose();
                Flush();
            }
        }

        private void initializeLogger()
        {
            try
            {
                if (!Directory.Exists(LogValues.Paths.LogsFolder))
                    Directory.CreateDirectory(LogValues.Paths.LogsFolder);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Processes the log retention policy, as defined by the MaximumLogSize and LogHistory.
        /// </summary>
        private void processLogRetentionPolicy()
        {
            lock (_processPoliciesLock)
            {
                string newArchiveFile = null;

                try
                {
                    if (File.Exists(_filePath))
                    {
                        string filename = Path.GetFileNameWithoutExtension(_filePath);
                        string ext = Path.GetExtension(_filePath);
                        var directory = Path.GetDirectoryName(_filePath);

                        var fileInfo = new FileInfo(_filePath);

                        if ((this.CreateNewLog == true) || (fileInfo.Length > this.MaximumLogSize))
                        {
                            _createNewLog = false;

                            // create unique filename to rotate into
                            string now = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                            string newFilename = filename + "_" + now;
                            newArchiveFile = Path.Combine(directory, newFilename);
                            newArchiveFile = Path.ChangeExtension(newArchiveFile, ext);
                            if (!File.Exists(newArchiveFile))
                            {
                                File.Move(_filePath, newArchiveFile);
                            }

                            // remove old log files
                            var arrFiles = new List<string>();
                            string pattern = filename + "*" + ext;
                            arrFiles.AddRange(Directory.GetFiles(directory, pattern, SearchOption.TopDirectoryOnly));
                            arrFiles.Remove(_filePath);
                            arrFiles.Sort((a, b) => { return String.Compare(b, a, true); });

                            for (int cFile = this.MaximumLogHistory; cFile < arrFiles.Count; cFile++)
                            {
                                try
                                {
                                    File.Delete(arrFiles[cFile]);
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    // possibly archived log is still in use; do not log/report this exception
                                }
                            }
                        }
                    }
                }
                catch (IOException)
                {
                    return;
                }
            }
        }

        private void getLogSettings()
        {
            // The field, not the property: the property's setter turns registry use off.
            if (Enum.TryParse(LogValues.Registry.TraceLogLevel.ToUpper(), out LoggingLevel currLogLevel))
                _logLevel = currLogLevel;
            else
                _logLevel = LoggingLevel.DETAIL;

            var logFileName = LogValues.Registry.TraceLogFile;
            if (!string.IsNullOrWhiteSpace(logFileName))
                _filePath = logFileName;
        }

        private void queueMessage(string message, LoggingLevel logLevel)
        {
            debuggerLog(logLevel, message);
            if (this.Enabled && this.LogLevel >= logLevel)
            {
                MessageItem messageItem = new MessageItem()
                {
                    LoggingLevel = logLevel,
                    Message = message ?? string.Empty,
                    Timestamp = DateTime.Now,
                    ThreadId = Thread.CurrentThread.ManagedThreadId
                };
                _messageQueue.Enqueue(messageItem);
            }
        }

        private string formatMessage(MessageItem item)
        {
            string message = item.Message.TrimEnd();
            message = message.Trim("\r\n".ToCharArray());
            string timestamp = item.Timestamp.ToString("o");
            return string.Format("{0} [{1}] {2}: {3}", timestamp, item.ThreadId, item.LoggingLevel.ToString(), message) + Environment.NewLine;
        }

        private string addMethodName(string message)
        {
            return message;
        }

        private void serviceQueueTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Task.Run(() => { serviceMessageQueue(); });
        }

        private void serviceMessageQueue(bool updateStateNow = false)
        {
            try
            {
                if (updateStateNow || (_checkStateInCount > 9))
                {
                    processLogRetentionPolicy();
                    if (this.UseRegistrySettings)
                        getLogSettings();
                    _checkStateInCount = 0;
                }
                else
                    _checkStateInCount++;

                while (_messageQueue.TryDequeue(out MessageItem messageItem))
                {
                    if (Enabled)
                        log(formatMessage(messageItem));
                }
            }
            finally
            {
                // restarted after a failed service too, or logging would stop for good
                if (!_isDisposed)
                    _serviceQueueTimer.Start();
            }
        }

        private void debuggerLog(LoggingLevel level, string message)
        {
            bool check = Debugger.IsAttached;
        }

        private void log(string message)
        {
            try
            {
                initializeLogger();
                lock (_processPoliciesLock) // Flush and the timer's task may write at once
                    File.AppendAllText(_filePath, message, Encoding.Unicode);
            }
            catch (IOException)
            {
            }
        }
        #endregion
    }
}
