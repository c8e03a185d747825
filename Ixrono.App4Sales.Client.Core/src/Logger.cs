/*
 * Keeps log entries in memory and, after each added entry, writes the whole list to a day-named
 * file under "logs" through the storage service. All loggers share the static list and file name;
 * each instance only adds the name of the type it was created for. The logging and reading methods
 * swallow failures, so they do not throw to callers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core
{
    public class Logger
    {
        private string _type;
        /// <summary>
        /// Set only on the first load through LogEntries, so writes keep going to that day's file
        /// for the rest of the process.
        /// </summary>
        private static string _fileName;
        private static List<Log> _logEntries;

        public Logger(Type type)
        {
            _type = type.Name;
        }

        /// <summary>
        /// Loads today's file on first access; if loading fails, the result is null and the next
        /// access tries again.
        /// </summary>
        public static List<Log> LogEntries
        {
            get
            {
                if (_logEntries == null)
                {
                    _logEntries = LoadLogFile(shouldSetDate: true);
                }

                return _logEntries;
            }
        }

        /// <summary>
        /// Always false, so Debug returns before adding or saving anything.
        /// </summary>
        public static bool DebugEnabled => false;

        public async Task Debug(string message, Exception exception = null, object obj = null)
        {
            try
            {
                if (!DebugEnabled)
                {
                    return;
                }

                LogEntries.Add(new Log(
                    LogLevel.Debug,
                    _type,
                    message,
                    exception,
                    obj.ToJson()));

                await SaveLogFile();
            }
            catch
            {}
        }

        public async Task Info(string message, object obj = null)
        {
            try
            {
                LogEntries.Add(new Log(
                    LogLevel.Info,
                    _type,
                    message,
                    null,
                    obj.ToJson()));
                await SaveLogFile();
            }
            catch
            {}
        }

        public async Task Error(string message, Exception exception = null, object obj = null)
        {
            try
            {
                LogEntries.Add(new Log(
                    LogLevel.Error,
                    _type,
                    message,
                    exception,
                    obj.ToJson()));

                await SaveLogFile();
            }
            catch
            {}
        }

        /// <summary>
        /// Returns one list per day from fromDate through today, keyed by yyyyMMdd, and leaves out
        /// days with no entries. For example, a fromDate two days back reads three files. Any
        /// failure, such as a day that cannot be loaded, makes the whole result null.
        /// </summary>
        public async Task<Dictionary<string, List<Log>>> ReadLogFilesAsync(DateTime fromDate)
        {
            try
            {
                return await Task.Run(() =>
                {
                    var currentDate = fromDate.Date;
                    var today = DateTime.Now.Date;
                    var result = new Dictionary<string, List<Log>>();
                    while (currentDate <= today)
                    {
                        var fileName = currentDate.ToString("yyyyMMdd");
                        var logs = LoadLogFile(fileName);
                        currentDate = currentDate.AddDays(1);
                        if (logs.Count != 0)
                        {
                            result.Add(fileName, logs);
                        }
                    }

                    return result;
                });
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Stores the entire shared list, not just the new entry, so each save rewrites the file.
        /// </summary>
        private async Task SaveLogFile()
        {
            try
            {
                await Mvx.IoCProvider.Resolve<IStorageService>().StoreListAsync(_logEntries, "logs", _fileName);
            }
            catch
            {}
        }

        private static List<Log> LoadLogFile(string fileName = null, bool shouldSetDate = false)
        {
            try
            {
                fileName = string.IsNullOrEmpty(fileName)
                    ? DateTime.Now.ToString("yyyyMMdd")
                    : fileName;
                var logEntries = Mvx.IoCProvider.Resolve<IStorageService>().GetList<Log>("logs", fileName);
                // Only the LogEntries getter records the name, so reading past days for
                // ReadLogFilesAsync leaves the save target unchanged.
                if (shouldSetDate)
                {
                    _fileName = fileName;
                }

                return logEntries;
            }
            catch
            {
                return null;
            }
        }
    }
}
