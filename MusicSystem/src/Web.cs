/*
 * Keeps the application files in step with the update server by comparing MD5 hashes. The server
 * publishes Hash.txt as name=hash lines, which is saved locally as HashFiles.txt. Each listed file
 * in the app directory is then checked for existence and hash. CheckFiles downloads every missing
 * or changed file behind the shared progress window, while CheckUpdate only reports whether any
 * differ. CalcHashFile writes the same format from the local DLLs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using WelleRia;

namespace MusicSystem
{
  static class Web
  {
    private const string HASH_FILE_NAME = "Hash.txt";
    private const string SERVER_HASH_FILE_NAME = "HashFiles.txt";
    static ProgressForm progressForm = new ProgressForm();

    /// <summary>
    /// Hashes any file whose full path contains ".dll", not only names ending with it, and
    /// overwrites the local Hash.txt.
    /// </summary>
    public static void CalcHashFile()
    {
      var sb = new StringBuilder();
      var path = Utils.GetCurrAppDir();
      var fileList = Directory.EnumerateFiles(path, "*.*");
      foreach (var f in fileList)
      {
        if (f.Contains(".dll"))
          sb.AppendLine(Path.GetFileName(f) + "=" + getHash(f));
      }
      File.WriteAllText(Utils.GetCurrAppDir() + HASH_FILE_NAME, sb.ToString());
    }

    /// <summary>
    /// Returns the MD5 digest as lowercase hex, two characters per byte, giving 32 characters.
    /// </summary>
    static string getHash(string file)
    {
      
      using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        using (var md5 = new MD5CryptoServiceProvider())
        {
          md5.ComputeHash(fs);
          string hash = "";
          for (int i = 0; i < md5.Hash.Length; i++)
            hash += md5.Hash[i].ToString("x2");
          return hash;
        }
      }
    }

    /// <summary>
    /// Fetches UpdateUrl plus file into the app directory, saving under saveFile or the same name
    /// by default. Errors are logged rather than rethrown, so callers find out only by checking for
    /// the file.
    /// </summary>
    static async Task downloadFile(string file, string saveFile = "", bool showProgress = true)
    {
      try
      {
        if (saveFile == "")
          saveFile = file;
        if (showProgress)
          progressForm.ShowProgress(file);
        using (var client = new WebClient())
        {
          if (showProgress)
            client.DownloadProgressChanged += wc_DownloadProgressChanged;

          await client.DownloadFileTaskAsync(new Uri(Properties.Settings.Default.UpdateUrl + file), Utils.GetCurrAppDir() + saveFile);
          while (client.IsBusy);
        }
      }
      catch (Exception ex)
      {
        Error.AddError(ex);
      }
    }

    private static void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
      progressForm.Progress(e.ProgressPercentage);
    }

    /// <summary>
    /// Returns true at the first listed file that is missing or has a different hash. It returns
    /// false when all match, when the list is absent, or after a logged error, and downloads
    /// nothing beyond the list.
    /// </summary>
    public static async Task<bool> CheckUpdate()
    {
      var result = false;
      try
      {
        await downloadFile(HASH_FILE_NAME, SERVER_HASH_FILE_NAME, false);
        if (File.Exists(Utils.GetCurrAppDir() + SERVER_HASH_FILE_NAME))
        {
          IniFile hini = new IniFile(Utils.GetCurrAppDir() + SERVER_HASH_FILE_NAME);
          foreach (var m in hini.Data)
          {
            var fName = Utils.GetCurrAppDir() + m.Key;
            if (!File.Exists(fName))
            {
              return true;
            }
            else if (getHash(fName) != m.Value)
            {
              return true;
            }
          }
        }
      }
      catch (Exception ex)
      {
        Error.AddError(ex);
      }
      return result;
    }

    /// <summary>
    /// Copies the server list over the local Hash.txt before comparing. Missing or changed files
    /// are downloaded, but only a missing file whose path contains "Module" sets the result.
    /// </summary>
    public static async Task<bool> CheckFiles()
    {
      var result = false;
      try
      {
        await downloadFile(HASH_FILE_NAME, SERVER_HASH_FILE_NAME, false);
        if (File.Exists(Utils.GetCurrAppDir() + SERVER_HASH_FILE_NAME))
        {
          string s = File.ReadAllText(Utils.GetCurrAppDir() + SERVER_HASH_FILE_NAME);
          File.WriteAllText(Utils.GetCurrAppDir() + HASH_FILE_NAME, s);
          IniFile hini = new IniFile(Utils.GetCurrAppDir() + SERVER_HASH_FILE_NAME);
          foreach (var m in hini.Data)
          {
            var fName = Utils.GetCurrAppDir() + m.Key;
            if (!File.Exists(fName))
            {
              if (fName.Contains("Module"))
                result = true;
              await downloadFile(m.Key);
            }
            else if (getHash(fName) != m.Value)
            {
              await downloadFile(m.Key);
            }
          }
        }
        // The progress window is hidden only when no exception is thrown earlier.
        progressForm.Hide();
      }
      catch (Exception ex)
      {
        Error.AddError(ex);
      }
      return result;
    }
  }
}
