using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Localization;

namespace TELRAVIO.ScenarioCloud
{
    /// <summary>
    /// static log class to log the program to a log file
    /// when log files exceed 100 files, program is deleting older files!
    /// </summary>
    public static class Log
    {
        public static string FilePath { get { return _FilePath; } }

        /// <summary>
        /// full filepath of our logfile
        /// </summary>
        static string _FilePath = null;

        /// <summary>
        /// measures the elapsed time since the logger was initialized
        /// </summary>
        private static System.Diagnostics.Stopwatch _CloseWatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// time the logger was initialized
        /// </summary>
        private static DateTime _StartedTime;

        /// <summary>
        /// lock for writing to the log file
        /// </summary>
        private static object _LogLockSection = new object();

        /// <summary>
        /// if log files are more then this number, older files are deleted
        /// </summary>
        private const int MaxNumberOfLogFiles = 100;

        /// <summary>
        /// wildcard search to find or count the log files
        /// </summary>
        private const string LogFilePattern = "TELRAVIOScenarioCloud_Log-*.txt";
       
        /// <summary>
        /// used for log file name
        /// </summary>
        private const string TimeStampFormat = "{0:yyyyMMdd-HHmmss}";

        /// <summary>
        /// pattern for the log file name
        /// </summary>
        private const string FileNameFormat = "TELRAVIOScenarioCloud_Log-{0:yyyyMMdd-HHmmss}.txt";
      
        /// <summary>
        /// name of the subdirectory where we store log files
        /// </summary>
        private const string LOGFOLDER = "Logs";

       
        [DllImport("kernel32.dll", EntryPoint = "OutputDebugString")]
        private static extern void OutputDebugString(string lpOutputString);

        /// <summary>
        /// message type for logging
        /// </summary>
        private enum LogLevel
        {
            Error2,
            Warning2,
            Info2
        }

        static bool InitLogger()
        {
            if (_FilePath != null)
                return false;

            _CloseWatch.Start();

            _StartedTime = DateTime.Now;


            var pathParts = new string[]
                        {
                            System.IO.Path.GetTempPath(),
                            System.IO.Path.DirectorySeparatorChar.ToString(),
                            LOGFOLDER,
                            System.IO.Path.DirectorySeparatorChar.ToString(),
                            StringTable.GetText81()
                        };


            string folder = string.Concat(pathParts);

            // create log folder if it doesn't exist
            if (!System.IO.Directory.Exists(folder))
                System.IO.Directory.CreateDirectory(folder);


            var files = new List<string>(
                System.IO.Directory.GetFiles(folder, LogFilePattern, System.IO.SearchOption.TopDirectoryOnly)
                );

            files.Sort();

            // deletes files if we have too many
            if (files.Count > MaxNumberOfLogFiles)
            {
                foreach (var file in files.GetRange(0, (files.Count - MaxNumberOfLogFiles)))
                    System.IO.File.Delete(file);
            }

            _FilePath = folder + System.IO.Path.DirectorySeparatorChar
                        + string.Format(FileNameFormat, _StartedTime);

            return true;
        }


        static void WriteLineLog(StreamWriter writer, LogLevel level, string message)
        {
            string line = string.Format(StringTable.GetText84(), _CloseWatch.ElapsedMilliseconds, level.ToString(), message);
            OutputDebugString(line);
            writer.WriteLine(line);
        }


        private static void Write(LogLevel type, string message)
        {
            try
            {
                lock (_LogLockSection)
                {
                    bool initialized = InitLogger();

                    using (StreamWriter tw = new StreamWriter(_FilePath, true))
                    {
                        if (initialized)
                        {
                            WriteLineLog(tw, LogLevel.Info2, StringTable.GetText85());
                            WriteLineLog(tw, LogLevel.Info2, StringTable.GetText86() + String.Format(StringTable.GetText87(), _StartedTime));
                            WriteLineLog(tw, LogLevel.Info2, StringTable.GetText88() + _FilePath);
                            try
                            {
                                WriteLineLog(tw, LogLevel.Info2, StringTable.GetText89() + System.Reflection.Assembly.GetEntryAssembly()?.GetName()?.Version);
                            }
                            catch { }
                            WriteLineLog(tw, LogLevel.Info2, StringTable.GetText90());
                        }
                        WriteLineLog(tw, type, message);
                        tw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        private static string GetMessage(Exception ex, string message)
        {
            return message + StringTable.GetText91() + ex.ToString();
        }

        /// <summary>
        /// log simple info message
        /// </summary>
        public static void Info(string format)
        {
            Write(LogLevel.Info2, format);
        }

        /// <summary>
        /// log simple info message
        /// </summary>
        public static void Info(string format, object arg0)
        {
            Info(String.Format(format, arg0));
        }

        /// <summary>
        /// log simple info message
        /// </summary>
        public static void Info(string format, object arg0, object arg1)
        {
            Info(String.Format(format, arg0, arg1));
        }

        /// <summary>
        /// log simple info message
        /// </summary>
        public static void Info(string format, object arg0, object arg1, object arg2)
        {
            Info(String.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// log simple info message
        /// </summary>
        public static void Info(string format, object arg0, object arg1, object arg2, object arg3)
        {
            Info(String.Format(format, arg0, arg1, arg2, arg3));
        }

        /// <summary>
        /// log simple info message
        /// </summary>
        public static void Info(string format, params object[] args)
        {
            Info(string.Format(format, args));
        }

        /// <summary>
        /// log information from exception
        /// </summary>
        public static void Info(Exception ex, string message)
        {
            Info(GetMessage(ex, message));
        }


        /// <summary>
        /// log simple warning
        /// </summary>
        public static void Warning(string format)
        {
            Write(LogLevel.Warning2, format);
        }

        /// <summary>
        /// log simple warning
        /// </summary>
        public static void Warning(string format, object arg0)
        {
            Warning(String.Format(format, arg0));
        }

        /// <summary>
        /// log simple warning
        /// </summary>
        public static void Warning(string format, object arg0, object arg1)
        {
            Warning(String.Format(format, arg0, arg1));
        }

        /// <summary>
        /// log simple warning
        /// </summary>
        public static void Warning(string format, object arg0, object arg1, object arg2)
        {
            Warning(String.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// log simple warning
        /// </summary>
        public static void Warning(string format, object arg0, object arg1, object arg2, object arg3)
        {
            Warning(String.Format(format, arg0, arg1, arg2, arg3));
        }

        /// <summary>
        /// log simple warning
        /// </summary>
        public static void Warning(string format, params object[] args)
        {
            Warning(string.Format(format, args));
        }

        /// <summary>
        /// log warning with exception information
        /// </summary>
        public static void Warning(Exception ex, string message)
        {
            Warning(GetMessage(ex, message));
        }

        public static bool IsError { get; set; } = false;

        /// <summary>
        /// log error message
        /// </summary>
        public static void Error(string format)
        {
            IsError = true;
            Write(LogLevel.Error2, format);
        }

        /// <summary>
        /// log error message
        /// </summary>
        public static void Error(string format, object arg0)
        {
            Error(String.Format(format, arg0));
        }

        /// <summary>
        /// log error message
        /// </summary>
        public static void Error(string format, object arg0, object arg1)
        {
            Error(String.Format(format, arg0, arg1));
        }

        /// <summary>
        /// log error message
        /// </summary>
        public static void Error(string format, object arg0, object arg1, object arg2)
        {
            Error(String.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// log error message
        /// </summary>
        public static void Error(string format, object arg0, object arg1, object arg2, object arg3)
        {
            Error(String.Format(format, arg0, arg1, arg2, arg3));
        }

        /// <summary>
        /// log error message
        /// </summary>
        public static void Error(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }

        /// <summary>
        /// log a error message with exception information
        /// </summary>
        public static void Error(Exception ex, string message)
        {
            Error(GetMessage(ex, message));
        }
    }
}
