using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Xml.Serialization;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// File operations used while packaging.
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// Writes the object as UTF-8 XML of the given type.
        /// </summary>
        public static void SerializerUTF8(Type type, object obj, string filePath)
        {
            using (var writer = XmlWriter.Create(filePath, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                new XmlSerializer(type).Serialize(writer, obj);
            }
        }

        /// <summary>
        /// Deletes the file if it exists.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Copies over any existing target, creating the target's folder; a missing source is skipped.
        /// </summary>
        public static void CopyFile(string source, string destination)
        {
            if (File.Exists(source))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination)));
                File.Copy(source, destination, true);
            }
        }

        /// <summary>
        /// Moves over any existing target, creating the target's folder; a missing source is skipped.
        /// </summary>
        public static void MoveFile(string source, string destination)
        {
            if (File.Exists(source))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination)));
                File.Move(source, destination, true);
            }
        }

        /// <summary>
        /// Whether a file or folder exists at the path.
        /// </summary>
        public static bool IsFileExists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }
    }

    /// <summary>
    /// Folder operations used while packaging.
    /// </summary>
    public static class DirectoryUtility
    {
        /// <summary>
        /// Creates the folder and its parents.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Deletes the files directly in the folder, if it exists.
        /// </summary>
        public static void DeleteFilesInDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Files of the folder that match the pattern; none when the folder is missing.
        /// </summary>
        public static IEnumerable<FileInfo> GetFileInfos(string folder, string searchPattern)
        {
            return Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles(searchPattern) : Array.Empty<FileInfo>();
        }

        /// <summary>
        /// JSON files of the folder.
        /// </summary>
        public static IEnumerable<FileInfo> GetFileInfosForJson(string folder)
        {
            return GetFileInfos(folder, "*.json");
        }

        /// <summary>
        /// All files of the folder.
        /// </summary>
        public static IEnumerable<FileInfo> GetFileInfosForDir(string folder)
        {
            return GetFileInfos(folder, "*");
        }
    }

    /// <summary>
    /// Compresses packages.
    /// </summary>
    public static class ZipUtility
    {
        /// <summary>
        /// Zips the folder to <c>folder.zip</c> beside it and returns that path.
        /// </summary>
        public static string CompressFolder(string folder)
        {
            string zipPath = folder.TrimEnd(Path.DirectorySeparatorChar) + ".zip";
            FileUtility.DeleteFile(zipPath);
            ZipFile.CreateFromDirectory(folder, zipPath);
            return zipPath;
        }

        /// <summary>
        /// Zips one file to <c>name.zip</c> in the target folder and returns that path.
        /// </summary>
        public static string CompressFile(string file, string targetDir)
        {
            Directory.CreateDirectory(targetDir);
            string zipPath = Path.Combine(targetDir, Path.GetFileNameWithoutExtension(file) + ".zip");
            FileUtility.DeleteFile(zipPath);
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(file, Path.GetFileName(file));
            }
            return zipPath;
        }

        /// <summary>
        /// Gzips the file to <c>file.gz</c> and returns that path.
        /// </summary>
        public static string GZipPackage(string file)
        {
            string gzPath = file + ".gz";
            using (FileStream source = File.OpenRead(file))
            using (FileStream target = File.Create(gzPath))
            using (var gzip = new GZipStream(target, CompressionLevel.Optimal))
            {
                source.CopyTo(gzip);
            }
            return gzPath;
        }
    }

    /// <summary>
    /// Writes JSON files.
    /// </summary>
    public static class JsonFileWriter
    {
        /// <summary>
        /// Writes the data as indented JSON.
        /// </summary>
        public static void WriteJsonFileData(string path, object data)
        {
            File.WriteAllText(path, JsonSerializer.Serialize(data, data?.GetType() ?? typeof(object), JsonSerializerOptionsUtility.JsonSerializeOptions()));
        }
    }

    /// <summary>
    /// Shared JSON settings.
    /// </summary>
    public static class JsonSerializerOptionsUtility
    {
        /// <summary>
        /// Indented output.
        /// </summary>
        public static JsonSerializerOptions JsonSerializeOptions()
        {
            return new JsonSerializerOptions { WriteIndented = true };
        }
    }

    /// <summary>
    /// Files of the hardware diagnostics.
    /// </summary>
    public static class DiagnosticUtility
    {
        /// <summary>
        /// Path of a result file of the hardware diagnostics under the program data folder.
        /// </summary>
        public static string GetHwDiagResultsFilePath(string programDataDir, EHwDiagFileType fileType)
        {
            string fileName = fileType switch
            {
                EHwDiagFileType.FullSysInfo => "full_sysinfo.json",
                EHwDiagFileType.BaseFilingFile => "base_sysinfo.json",
                EHwDiagFileType.PatchFile => "patch_sysinfo.json",
                EHwDiagFileType.DeltaPatchFile => "delta_sysinfo.json",
                _ => "full_sysinfo_response.json"
            };
            return Path.Combine(programDataDir, "HardwareDiagnostics", "Results", fileName);
        }

        /// <summary>
        /// Name for the base system info file that is new in the folder.
        /// </summary>
        public static string GetFullSysInfoBaseFileName(string folder)
        {
            return GetNewFileName(folder, "Base_sysinfo");
        }

        /// <summary>
        /// Name for the patch file that is new in the folder.
        /// </summary>
        public static string GetPatchFileName(string folder)
        {
            return GetNewFileName(folder, "Patch_sysinfo");
        }

        private static string GetNewFileName(string folder, string baseName)
        {
            string fileName = baseName + ".json";
            for (int index = 1; File.Exists(Path.Combine(folder, fileName)); index++)
            {
                fileName = $"{baseName}_{index}.json";
            }
            return fileName;
        }
    }
}
