using System.Threading.Tasks;

namespace BraviLor.Scripts.Services
{
    /// <summary>
    /// Reads and writes the app's files; paths are relative to the app's data folder.
    /// </summary>
    public interface IFileUtility
    {
        Task<string> LoadTextFromFile(string path);
        Task SaveTextToLocalFile(string text, string path);
        Task<T> LoadObjectFromLocal<T>(string path);
        Task SerializeAndSaveToLocalFile<T>(T obj, string path);
    }
}
