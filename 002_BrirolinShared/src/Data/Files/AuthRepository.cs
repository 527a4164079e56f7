/*
 * Reads and writes the auth file as JSON at the path given by the file path provider. The file is
 * read lazily on first access to AuthFile and then cached. StoreAuthFile overwrites the file and
 * resets the cache, so the next read loads what was written.
 */
using System.IO;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Newtonsoft.Json;

namespace Brirolin.Shared.Data.Files
{
    public class AuthRepository : IAuthRepository
    {
        private readonly IFilePathProvider _filePathProvider;
        private System.Lazy<AuthFile> _authFile;
        public AuthFile AuthFile => _authFile.Value;
        public AuthRepository(IFilePathProvider filePathProvider)
        {
            _filePathProvider = filePathProvider;
            _authFile = new System.Lazy<AuthFile>(LoadAuthFile);
        }

        public void StoreAuthFile(AuthFile authFile)
        {
            // CreateText creates the file or truncates an existing one.
            using (var file = File.CreateText(_filePathProvider.AuthFilePath))
            {
                var serializer = new JsonSerializer();
                serializer.Serialize(file, authFile);
            }
            _authFile = new System.Lazy<AuthFile>(LoadAuthFile);
        }

        private AuthFile LoadAuthFile()
        {
            var filePath = _filePathProvider.AuthFilePath;
            if (!File.Exists(filePath))
            {
                // A missing file yields null, and Lazy caches that null until StoreAuthFile is
                // called.
                return null;
            }
            
            using (var file = File.OpenText(filePath))
            {
                JsonSerializer serializer = new JsonSerializer();
                return (AuthFile) serializer.Deserialize(file, typeof(AuthFile));
            }
        }
    }
}
