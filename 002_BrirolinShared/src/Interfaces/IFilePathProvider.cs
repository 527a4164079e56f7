/*
 * Supplies file paths for the database, the showcase file and the auth file.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface IFilePathProvider
    {
        string DatabasePath { get; }
		string ShowcaseFilePath { get; }
        string AuthFilePath { get; }
    }
}
