/*
 * Supplies the Android file locations for the auth file, the database and the showcase file. Each
 * path is built on first read through a Lazy field and then cached for the life of the instance.
 * Building a path creates any missing folders under the personal folder. The first database-path
 * read also moves a database file left in the cache folder into the databases folder.
 */
using Android.App;
using Brirolin.Shared.Interfaces;
using System.IO;
using System;
using Android.Util;

namespace Brirolin.Droid.Data
{
  public class FilePathProvider : IFilePathProvider
  {
    private const string AuthFileName = "auth.json";
    private const string DatabaseFileName = "Brirolin.db";
    private const string ShowcaseFileName = "showcase.json";

    /// <summary>
    /// Lazy&lt;T&gt; runs each builder once per instance, on the first read of the matching
    /// property, so the folder checks and the database move happen then rather than at
    /// construction.
    /// </summary>
    private Lazy<string> _databasePath = new Lazy<string>(GetDatabaseFilePath);
    private Lazy<string> _authFilePath = new Lazy<string>(GetAuthFilePath);
    private Lazy<string> _showcaseFilePath = new Lazy<string>(GetShowcaseFilePath);

    public string DatabasePath => _databasePath.Value;
    public string AuthFilePath => _authFilePath.Value;
    public string ShowcaseFilePath => _showcaseFilePath.Value;

    private static string GetAuthFilePath()
    {
      return Path.Combine(GetBasePath(), AuthFileName);
    }

    private static string GetDatabaseFilePath()
    {
      var expectedPath = Path.Combine(GetDatabasesPath(), DatabaseFileName);

      // Hacky, move from old location if necessary
      HackMoveDatabaseFromCacheIfExists(expectedPath);

      return expectedPath;
    }

    private static string GetShowcaseFilePath()
    {
      return Path.Combine(GetDatabasesPath(), ShowcaseFileName);
    }

    private static string GetBasePath()
    {
      var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
      return path;
    }

    private static string GetDatabasesPath()
    {
      var path = Path.Combine(GetBasePath(), "databases");
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
      return path;
    }

    /// <summary>
    /// The old file is looked for in the app cache folder under the same file name. File.Move
    /// throws an IOException if a file already exists at the expected path, and that exception
    /// surfaces through the first DatabasePath read.
    /// </summary>
    private static void HackMoveDatabaseFromCacheIfExists(string expectedPath)
    {
      var context = Application.Context;
      var cachePath = context.CacheDir.AbsolutePath;
      var oldDbPath = Path.Combine(cachePath, DatabaseFileName);

      if (File.Exists(oldDbPath))
      {
        File.Move(oldDbPath, expectedPath);
      }
    }

    private static string GetBaseFilePath()
    {
      return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    }
  }
}
