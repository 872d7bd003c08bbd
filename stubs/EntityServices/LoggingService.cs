// Stand-in for the maker's EntityServices logging service (EntityServices.Services.LoggingService).
// Writes each line to a file in the program's log folder (the LogFilePath user setting of the
// program's App.config, else "Logs" under the working folder), filtered by the level string the
// caller passes: TRACE logs everything, DEBUG drops trace lines, INFO drops debug lines, and so on.
using System;
using System.Configuration;
using System.IO;
using EntityServices.Models;

namespace EntityServices.Services
{
    public class LoggingService
    {
        private static readonly string[] Levels = { "TRACE", "DEBUG", "INFO", "WARN", "ERROR" };
        private static readonly object FileLock = new object();

        public static LoggingService Instance { get; } = new LoggingService();

        private LoggingService()
        {
        }

        public void LogTrace(string message, string setting) => Write("TRACE", message, setting);

        public void LogTrace(string methodName, string message, string setting) => Write("TRACE", methodName + " - " + message, setting);

        public void LogDebug(string methodName, string message, string setting) => Write("DEBUG", methodName + " - " + message, setting);

        public void LogInfo(string message, string setting) => Write("INFO", message, setting);

        public void LogWarning(string message, string setting) => Write("WARN", message, setting);

        public void LogWarning(string methodName, string message, string setting) => Write("WARN", methodName + " - " + message, setting);

        public void LogException(Exception ex, string setting) => Write("ERROR", ex?.ToString(), setting);

        public void LogException(Exception ex, ExCoreInfo exCoreInfo, bool showMessage = false, string source = null)
        {
            Write("ERROR", (source == null ? "" : source + " - ") + ex, exCoreInfo?.LoggingLevel);
        }

        /// <summary>Appends value as a line to file in the folder path (created when missing).</summary>
        public bool RecordStatToFile(string path, string file, string value)
        {
            try
            {
                Directory.CreateDirectory(path);
                lock (FileLock) File.AppendAllText(Path.Combine(path, file), value + Environment.NewLine);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Write(string level, string message, string setting)
        {
            var wanted = Array.IndexOf(Levels, (setting ?? "TRACE").Trim().ToUpperInvariant());
            if (Array.IndexOf(Levels, level) < (wanted < 0 ? 0 : wanted)) return;
            Instance.RecordStatToFile(LogFolder(), $"RT_QbDesktopLink_{DateTime.Now:yyyyMMdd}.log", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}");
        }

        private static string LogFolder()
        {
            try
            {
                var group = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSectionGroup("userSettings");
                if (group != null)
                foreach (ConfigurationSection section in group.Sections)
                {
                    var value = (section as ClientSettingsSection)?.Settings.Get("LogFilePath")?.Value.ValueXml?.InnerText;
                    if (!string.IsNullOrWhiteSpace(value)) return value;
                }
            }
            catch (Exception)
            {
                // An unreadable configuration falls back to the working folder's Logs.
            }
            return Path.Combine(Environment.CurrentDirectory, "Logs");
        }
    }
}
