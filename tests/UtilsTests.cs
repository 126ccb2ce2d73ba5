/*
 * Tests plugin loading, the shared logger and guid alias database, and the executable path. It
 * checks native log output by sending file descriptor 2 to a temporary file while an action runs,
 * which needs libc's dup and dup2.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Mvx2API;
using Xunit;

public class UtilsTests
{
    [DllImport("libc")]
    private static extern int dup(int fd);

    [DllImport("libc")]
    private static extern int dup2(int fd, int fd2);

    // What the native side writes to stderr while the action runs.
    private static string NativeStderr(Action action)
    {
        string path = Mvx.NewPath();
        using (var file = File.Create(path))
        {
            // Saves a copy of stderr so that it can be put back.
            int saved = dup(2);
            // On Linux the file handle is its descriptor, so native writes to stderr go to the
            // file.
            dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
            try { action(); }
            finally { dup2(saved, 2); }
        }
        // The using block has closed the file, so all output is written before it is read.
        return File.ReadAllText(path);
    }

    [Fact]
    public void PluginsAreLoadedFromFolderAndSubfoldersWhenAsked()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        File.Copy(Path.Combine(AppContext.BaseDirectory, "libMvx2BasicIO.so"), Path.Combine(folder, "good.so"));
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        File.WriteAllText(Path.Combine(folder, "sub", "bad.so"), "not a library");

        // With these flags false, the subfolder is not searched, so sub/bad.so is never tried.
        string log = NativeStderr(() => PluginsLoader.LoadPluginsInFolder(Mvx.String(folder), false, false, false));
        Assert.Contains("loaded plugin " + Path.Combine(folder, "good.so"), log);
        Assert.DoesNotContain("bad.so", log);

        // With the default arguments the subfolder is searched, and the failure for bad.so is
        // logged.
        log = NativeStderr(() => PluginsLoader.LoadPluginsInFolder(Mvx.String(folder)));
        Assert.Contains("failed to load plugin " + Path.Combine(folder, "sub", "bad.so"), log);
    }

    [Fact]
    public void LoggerIsSetAndReset()
    {
        MVCommon.Logger logger = Utils.MVXLoggerInstance;
        Utils.MVXLoggerInstance = logger;
        Assert.Equal(logger.nativeLoggerObject, Utils.MVXLoggerInstance.nativeLoggerObject);
        Utils.MVXLoggerInstance = null;
        // Setting null restores the same native logger.
        Assert.Equal(logger.nativeLoggerObject, Utils.MVXLoggerInstance.nativeLoggerObject);
        // The restored logger still writes to stderr.
        Assert.Contains("failed to load plugin /no/such.so", NativeStderr(() => PluginsLoader.LoadPlugin(Mvx.String("/no/such.so"))));
        // The property returns the same instance each time.
        Assert.Same(Utils.MVXGuidAliasDatabase, Utils.MVXGuidAliasDatabase);
    }

    [Fact]
    public void ExePathIsTheRunningProcess()
    {
        // Both values must match what .NET reports for the running process.
        Assert.Equal(Environment.ProcessPath, Utils.GetAppExeFilePath().ToString());
        Assert.Equal(Path.GetDirectoryName(Environment.ProcessPath), Utils.GetAppExeDirectory().ToString());
    }
}
