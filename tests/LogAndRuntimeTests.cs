/*
 * Exercises the static Log and DependencyChecker against the real temp folder and registry. The
 * log test fills the log folder with 103 old files and clears the cached log path by reflection so
 * the next call opens a new file, then checks pruning, the opening lines and the level format. The
 * runtime test deletes and creates keys under HKEY_LOCAL_MACHINE, which needs write rights there,
 * and removes them again in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using TELRAVIO.ScenarioCloud;
using Xunit;

public class LogAndRuntimeTests
{
    [Fact]
    public void LogWritesItsFileWithHeaderAndLevelsAndKeepsAtMost100Files()
    {
        // The folder is emptied first so the file count asserted below is exact.
        string folder = Path.Combine(Path.GetTempPath(), "Logs", "text81");
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(folder))
        {
            File.Delete(file);
        }
        // 103 old files with the same old date; keeping 100 old files removes the three lowest
        // indexes, 0 to 2, and with the new log that leaves 101 files.
        for (int i = 0; i < 103; i++)
        {
            File.WriteAllText(Path.Combine(folder, string.Format("TELRAVIOScenarioCloud_Log-19990101-{0:000000}.txt", i)), "old");
        }
        // Clearing the private static _FilePath makes the next write start a fresh file in this
        // folder.
        typeof(Log).GetField("_FilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Log.IsError = false;

        Log.Info("info {0}", 1);
        Log.Warning("warning");
        // Info and Warning leave IsError unset; only Error sets it.
        Assert.False(Log.IsError);
        Log.Error(new InvalidOperationException("broken"), "error");

        Assert.True(Log.IsError);
        Assert.Equal(folder, Path.GetDirectoryName(Path.GetFullPath(Log.FilePath)));
        Assert.False(File.Exists(Path.Combine(folder, "TELRAVIOScenarioCloud_Log-19990101-000002.txt")));
        Assert.True(File.Exists(Path.Combine(folder, "TELRAVIOScenarioCloud_Log-19990101-000003.txt")));
        Assert.Equal(101, Directory.GetFiles(folder).Length);
        // Each line loses everything up to its first space; entries 0 to 4 are written when the
        // file opens, the messages follow, and the error line carries the exception text after its
        // message.
        string[] lines = File.ReadAllLines(Log.FilePath).Select(l => l.Substring(l.IndexOf(' ') + 1)).ToArray();
        Assert.Equal(new[] { "Info2 text85", "Info2 text90", "Info2 info 1", "Warning2 warning" }, new[] { lines[0], lines[4], lines[5], lines[6] });
        Assert.StartsWith("Info2 text88" + Log.FilePath, lines[2]);
        Assert.StartsWith("Error2 errortext91System.InvalidOperationException: broken", lines[7]);
    }

    [Fact]
    public void RuntimeCheckReadsTheRegistry()
    {
        // Both keys are removed first so the check starts with nothing registered.
        Registry.LocalMachine.DeleteSubKeyTree("text62", false);
        Registry.LocalMachine.DeleteSubKeyTree("text69", false);
        string installed, missing;
        Assert.False(DependencyChecker.CheckForVCRedistInstalled(out installed, out missing));
        Assert.Equal("", installed);
        Assert.Contains("text79text71", missing);

        // A value naming another runtime does not count as the 2015 x86 package.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey("text69"))
        {
            key.SetValue("text63", "other runtime");
        }
        Assert.False(DependencyChecker.IsInstalled(RedistributablePackageVersion.VC2015x86));
        // Setting the expected value under the other key makes the x64 package count, and the
        // overall check then passes.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey("text62"))
        {
            key.SetValue("text63", "text64 14.29");
        }
        try
        {
            Assert.True(DependencyChecker.IsInstalled(RedistributablePackageVersion.VC2015to2019x64));
            Assert.True(DependencyChecker.CheckForVCRedistInstalled(out installed, out missing));
            Assert.Equal("text79text71text79text72", installed);
            Assert.DoesNotContain("text71", missing);
            Assert.Equal("text73", DependencyChecker.GetPackageString(RedistributablePackageVersion.VC2017x86));
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree("text62", false);
            Registry.LocalMachine.DeleteSubKeyTree("text69", false);
        }
    }
}
