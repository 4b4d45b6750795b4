// Starts the game as the README does: the Runner in its own process, with a fresh persistentDataPath, fed typed
// commands; returns what it printed. Each run is a clean start of the program (its statics included).
using System;
using System.Diagnostics;
using System.IO;

public sealed class GameRun : IDisposable
{
    public GameRun()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
    }

    public string DataPath { get; private set; }

    public string Play(string commands, string platform = "Android", string culture = null)
    {
        string runner = Path.Combine(AppContext.BaseDirectory, "Runner.dll");
        ProcessStartInfo start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --platform {1} --data \"{2}\"", runner, platform, DataPath))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory
        };
        if (culture != null)
        {
            start.Environment["LC_ALL"] = culture;
        }
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Write(commands.Replace(';', '\n') + "\nquit\n");
            process.StandardInput.Close();
            System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(300000))
            {
                process.Kill();
            }
            return output + error.Result;
        }
    }

    public void Dispose()
    {
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
