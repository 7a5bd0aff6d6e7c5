using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.util
{
    /// <summary>
    /// Time-stamped copies of a file in a "Backup" folder next to it:
    /// &lt;dir&gt;/Backup/&lt;name&gt;_yyyyMMddHHmmssfff&lt;ext&gt;. Only the newest copies are kept.
    /// </summary>
    public static class FileBackup
    {
        /// <summary>How many copies of one file are kept.</summary>
        internal const int MaxBackupCount = 10;

        private const string BackupFolderName = "Backup";
        private const string StampFormat = "yyyyMMddHHmmssfff";

        /// <summary>
        /// Copies the file, when it exists, into its backup folder under a time-stamped name
        /// and removes the oldest copies beyond the limit. Never throws.
        /// </summary>
        public static void MakeBackup(string file, FileBackupConfig cfg)
        {
            try
            {
                var source = ConvertUtils.ConvertStringToPath(file);
                if (string.IsNullOrEmpty(source) || WebUtil.IsUrlDestination(source) || !File.Exists(source))
                {
                    return;
                }
                var backupFilePath = GetCorrespondingBackupFilePath(source);
                if (backupFilePath == null)
                {
                    return;
                }
                var folder = Path.GetDirectoryName(backupFilePath);
                Directory.CreateDirectory(folder);
                var name = Path.GetFileNameWithoutExtension(backupFilePath);
                var extension = Path.GetExtension(backupFilePath);
                var stamp = DateTime.Now.ToString(StampFormat, CultureInfo.InvariantCulture);
                var target = Path.Combine(folder, name + "_" + stamp + extension);
                File.Copy(source, target, true);
                Log.Verbose("Backup (", cfg, ") of ", source, " written to ", target);

                foreach (var old in GetBackupFiles(backupFilePath).Skip(MaxBackupCount))
                {
                    try
                    {
                        File.Delete(old);
                    }
                    catch (Exception e)
                    {
                        Log.LogException(e, "Old backup could not be deleted: ", old);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Backup of ", file, " failed (", cfg, ")");
            }
        }

        /// <summary>
        /// The path &lt;dir of file&gt;/Backup/&lt;file name&gt;; its folder holds the copies.
        /// Null for an empty or invalid path.
        /// </summary>
        public static string GetCorrespondingBackupFilePath(string file)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(file))
                {
                    return null;
                }
                var path = ConvertUtils.ConvertStringToPath(file);
                var folder = Path.GetDirectoryName(path);
                var name = Path.GetFileName(path);
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }
                return Path.Combine(folder ?? string.Empty, BackupFolderName, name);
            }
            catch (Exception e)
            {
                Log.LogException(e, "No backup path for: ", file);
                return null;
            }
        }

        /// <summary>
        /// The full path of the newest copy for the name in backupFilePath, or null when
        /// there is none or the folder is missing.
        /// </summary>
        public static string GetLatestBackupFileName(string backupFilePath)
        {
            try
            {
                return GetBackupFiles(backupFilePath).FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.LogException(e, "Backups could not be listed for: ", backupFilePath);
                return null;
            }
        }

        /// <summary>Copies for the name in backupFilePath, newest first.</summary>
        private static string[] GetBackupFiles(string backupFilePath)
        {
            if (string.IsNullOrWhiteSpace(backupFilePath))
            {
                return new string[0];
            }
            var folder = Path.GetDirectoryName(backupFilePath);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return new string[0];
            }
            var name = Path.GetFileNameWithoutExtension(backupFilePath);
            var extension = Path.GetExtension(backupFilePath);
            var pattern = new Regex("^" + Regex.Escape(name) + "_(\\d{17})" + Regex.Escape(extension) + "$",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return Directory.GetFiles(folder)
                .Select(f => new { Path = f, Match = pattern.Match(Path.GetFileName(f)) })
                .Where(f => f.Match.Success)
                .OrderByDescending(f => f.Match.Groups[1].Value, StringComparer.Ordinal)
                .ThenByDescending(f => f.Path, StringComparer.Ordinal)
                .Select(f => f.Path)
                .ToArray();
        }
    }
}
