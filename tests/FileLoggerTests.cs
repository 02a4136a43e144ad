/*
 * Tests FileLog, which queues messages and writes them to a text file, filtered by a LoggingLevel.
 * It archives the file with a timestamp suffix when the file grows too large or a new log is asked
 * for, and keeps a limited number of archives. Each test gets its own folder, and NewLog sets a
 * long queue service interval, so most tests write with Flush or Dispose. The tests also cover
 * reading the level from the registry, retrying after a write fails, and the static TraceLog front
 * end.
 */
using System.IO;
using System.Linq;
using System.Threading;
using FileLogger;
using Microsoft.Win32;
using Xunit;

namespace ZenbeRia.Tests
{
    public class FileLoggerTests
    {
        private readonly string folder = TestEnvironment.NewFolder("log");

        private FileLog NewLog(string name = "test.txt")
        {
            // The interval is set to 60000. The test at 509 still expects its file within about 5
            // seconds after a failed write.
            return new FileLog(Path.Combine(folder, name)) { QueueServiceInterval = 60000 };
        }

        [Fact]
        public void WritesEachLevelUpToTheSetOne()
        {
            using (FileLog log = NewLog())
            {
                // WARN lets ERROR and WARN lines through and drops INFO, DETAIL and DEBUG, so the
                // levels rank in that order.
                log.LogLevel = FileLog.LoggingLevel.WARN;
                log.Error("an error");
                log.Warning("a warning");
                log.Info("some info");
                log.Detail("a detail");
                log.Debug("a debug line");
                log.Flush();

                string text = File.ReadAllText(log.FileName);
                Assert.Contains("ERROR: an error", text);
                Assert.Contains("WARN: a warning", text);
                Assert.DoesNotContain("some info", text);
                Assert.DoesNotContain("a detail", text);
                Assert.DoesNotContain("a debug line", text);
            }
        }

        [Fact]
        public void NoneWritesNothing()
        {
            using (FileLog log = NewLog())
            {
                log.LogLevel = FileLog.LoggingLevel.NONE;
                log.Error("an error");
                log.Flush();
                // At NONE not even an error is written, so the file is never created.
                Assert.False(File.Exists(log.FileName));
            }
        }

        [Fact]
        public void RotatesPastMaximumLogSize()
        {
            using (FileLog log = NewLog())
            {
                // A 10-byte limit is passed by the first message. On the next flush that file
                // becomes an archive named test_<timestamp>.txt, and the second message starts a
                // new file.
                log.MaximumLogSize = 10;
                log.Info("first message");
                log.Flush();
                log.Info("second message");
                log.Flush();

                Assert.Contains("second message", File.ReadAllText(log.FileName));
                Assert.DoesNotContain("first message", File.ReadAllText(log.FileName));
                string archive = Directory.GetFiles(folder, "test_*.txt").Single();
                Assert.Contains("first message", File.ReadAllText(archive));
            }
        }

        [Fact]
        public void CreateNewLogKeepsMaximumLogHistory()
        {
            // These file names follow the same test_<timestamp>.txt pattern as the log's own
            // archives, so they are counted toward the history limit.
            foreach (string old in new[] { "test_2020-01-01_01-00-00.txt", "test_2020-01-02_01-00-00.txt", "test_2020-01-03_01-00-00.txt" })
                File.WriteAllText(Path.Combine(folder, old), "old");

            using (FileLog log = NewLog())
            {
                log.MaximumLogHistory = 2;
                log.Info("current");
                log.Flush();
                // Setting CreateNewLog archives the current file straight away and trims the
                // archives to MaximumLogHistory.
                log.CreateNewLog = true;

                Assert.False(File.Exists(log.FileName));
                var archives = Directory.GetFiles(folder, "test_*.txt").Select(Path.GetFileName).OrderBy(x => x).ToList();
                Assert.Equal(2, archives.Count);
                // With a limit of 2, the two oldest names by sort order are deleted, leaving the
                // newest old file and the new archive that holds "current".
                Assert.Equal("test_2020-01-03_01-00-00.txt", archives[0]);
                Assert.Contains("current", File.ReadAllText(Path.Combine(folder, archives[1])));
            }
        }

        [Fact]
        public void TheRegistryLevelIsTakenAndReadAgain()
        {
            const string key = @"HKEY_CURRENT_USER\SOFTWARE\ZenbeRia";
            // The level is read from the TraceLog value under this key when the log is created.
            Registry.SetValue(key, "TraceLog", "ERROR");
            try
            {
                using (FileLog log = NewLog())
                {
                    Assert.Equal(FileLog.LoggingLevel.ERROR, log.LogLevel);
                    Registry.SetValue(key, "TraceLog", "WARN");
                    log.Flush();
                    // Changing the value while the log is open takes effect on the next Flush, so
                    // the value is read again.
                    Assert.Equal(FileLog.LoggingLevel.WARN, log.LogLevel);
                }
            }
            finally
            {
                // The finally block removes the value so it cannot set the level for later tests.
                Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ZenbeRia", true).DeleteValue("TraceLog", false);
            }
        }

        [Fact]
        public void TheQueueIsServicedAfterAFailedWriteAndFlushedOnDispose()
        {
            FileLog log = NewLog();
            log.LogLevel = FileLog.LoggingLevel.INFO;
            // A directory at the log file's path makes the write fail while the message stays
            // queued.
            Directory.CreateDirectory(log.FileName);
            log.Info("not written");
            Thread.Sleep(2000);
            Directory.Delete(log.FileName);

            log.Info("written by the timer");
            // This polls for up to 50 × 100 ms = 5 s for the queue to be serviced once the path is
            // free again.
            for (int i = 0; i < 50 && !File.Exists(log.FileName); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(log.FileName));

            log.Info("written on dispose");
            // Dispose writes whatever is still queued before the file is read.
            log.Dispose();
            Assert.Contains("written on dispose", File.ReadAllText(log.FileName));
        }

        [Fact]
        public void TraceLogWritesToTheSameLog()
        {
            // TraceLog is static, so setting FileName and LogLevel here changes them for every
            // later user in the process.
            TraceLog.FileName = Path.Combine(folder, "trace.txt");
            TraceLog.LogLevel = FileLog.LoggingLevel.DEBUG;
            TraceLog.Warning("traced warning");
            TraceLog.Flush();

            Assert.Contains("WARN: traced warning", File.ReadAllText(Path.Combine(folder, "trace.txt")));
        }
    }
}
