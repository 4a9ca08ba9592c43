/*
 * Sends text and exceptions through NLog to a single file at ApplicationSettings.LogPath. Error
 * and Info each call Init first, which builds and applies a fresh configuration, so every message
 * goes out under that configuration and any configuration set elsewhere is replaced.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace PelsaRix.Log
{
    public class Log
    {
        private static Logger Nlogger => LogManager.GetCurrentClassLogger();

        public static void Init()
        {
            var config = new LoggingConfiguration();
            // Rolls the file over above 20,971,520 bytes, keeping five numbered archives.
            var logfile = new FileTarget
            {
                Name = "logfile",
                FileName = ApplicationSettings.LogPath,
                Layout = "${longdate} ${message} ${exception:format=ToString,StackTrace,Data:maxInnerExceptionLevel=10}",
                MaxArchiveFiles = 5,
                ArchiveAboveSize = 1024*1024*20,
                ArchiveNumbering = ArchiveNumberingMode.Sequence
            };
            
            // Rules for mapping loggers to targets            
            config.AddTarget("ErrorLog", logfile);
            // The "*" pattern matches every logger, at Debug level and above.
            config.LoggingRules.Add(new LoggingRule("*", LogLevel.Debug, logfile));            

            // Apply config           
            LogManager.Configuration = config;
        }

        public static void Error(Exception ex, string text)
        {
            Init();
            Nlogger.Error(ex,text);
        }

        public static void Info(string text)
        {
            Init();
            Nlogger.Info(text);
        }
    }
}
