/*
 * Reads and writes text and JSON under Application.persistentDataPath. Each path is combined with
 * that folder, saves create missing directories first, and the object methods put Newtonsoft.Json
 * over the text methods.
 */
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace BraviLor.Scripts.Services
{
    /// <summary>
    /// Keeps files under Application.persistentDataPath, creating folders as needed.
    /// </summary>
    public class FileUtility : IFileUtility
    {
        public async Task<string> LoadTextFromFile(string path)
        {
            return await File.ReadAllTextAsync(GetFullPath(path));
        }

        public async Task SaveTextToLocalFile(string text, string path)
        {
            var fullPath = GetFullPath(path);
            // Without this step, writing into a folder that does not exist yet throws
            // DirectoryNotFoundException.
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            await File.WriteAllTextAsync(fullPath, text);
        }

        public async Task<T> LoadObjectFromLocal<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(await LoadTextFromFile(path));
        }

        public async Task SerializeAndSaveToLocalFile<T>(T obj, string path)
        {
            await SaveTextToLocalFile(JsonConvert.SerializeObject(obj), path);
        }

        private static string GetFullPath(string path)
        {
            // An absolute path replaces the data folder, since Path.Combine keeps the last rooted
            // argument.
            return Path.Combine(Application.persistentDataPath, path);
        }
    }
}
