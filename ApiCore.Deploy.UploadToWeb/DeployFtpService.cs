/*
 * Deploys the files beside the running assembly to an FTP host whose host, credentials and public
 * host name come from user secrets. Deploy checks the remote app status and asks FtpCmd to kill
 * it, then asserts the remote root is empty. It uploads the top-level files, retrying on
 * authentication failures, and compares the remote entry count with the local file count before
 * asking FtpCmd to start the app. Each phase ends in an assertion that throws on mismatch, so a
 * failed step stops the run. StopwatchExtension prefixes every log line with elapsed time and
 * thread id.
 */
namespace ApiCore.Deploy.UploadToWeb;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.UserSecrets;

public static class StopwatchExtension
{
    /// <summary>
    /// With 65 seconds elapsed on managed thread 7, this yields "00:01:05  7 ": the colons are
    /// escaped for the TimeSpan format, and the id is right-aligned to width 2.
    /// </summary>
    public static string ToPrefix(this Stopwatch sw) => $"{sw.Elapsed:hh\\:mm\\:ss} {Environment.CurrentManagedThreadId,2} ";

    public static void WriteLine(this Stopwatch sw, string msg) => Console.WriteLine(sw.ToPrefix() + msg);
}

public static class DeployFtpService
{
    public static void Deploy()
    {
        var sw = Stopwatch.StartNew();
        sw.WriteLine($"{nameof(DeployFtpService)}.{nameof(Deploy)} started...");

        var assembly = Assembly.GetExecutingAssembly();
        assembly
            .GetCustomAttributes(typeof(AssemblyMetadataAttribute), false)
            .ToList()
            .ForEach(x =>
            {
                var item = (AssemblyMetadataAttribute)x;
                Console.WriteLine($"{item.Key}: {item.Value}");
            });

        // Upload source is only this directory; subfolders are not included.
        var directory = Path.GetDirectoryName(assembly.Location)
            ?? throw new ArgumentNullException("directory");

        // The true argument makes the secrets source optional, so a missing secrets file surfaces
        // later as the key checks below throwing.
        var configuration = new ConfigurationBuilder()
            .AddUserSecrets(assembly, true)
            .Build();

        var host = configuration["Host"]
            ?? throw new ArgumentNullException("host");
        var username = configuration["Username"]
            ?? throw new ArgumentNullException("username");
        var password = configuration["Password"]
            ?? throw new ArgumentNullException("password");
        var publicHost = configuration["PublicHost"]
            ?? throw new ArgumentNullException("publicHost");

        sw.WriteLine("Kill app to enable file deployment...");
        // Asserts no listed process outside the "-start" ones already has the public host in its
        // command line.
        new FtpCmd(host, username, password)
            .Status()
            .Where(ps => !ps.Name.EndsWith("-start"))
            .Any(ps => ps.CmdLine.Contains(publicHost))
            .Should().BeFalse();
        var status = new FtpCmd(host, username, password).Kill(publicHost);
        // Aggregate seeded with an empty string adds a newline per element, so the report is empty
        // only when Kill returns no non-"-start" entries.
        status.Where(s => s.Arg0 != "-start")
            .Select(p => $"{p.CommandLine}: {p.Stdout}{p.ExitCode}")
            .Aggregate(string.Empty,
                (report, line) => report + Environment.NewLine + line)
            .Should().BeNullOrEmpty();

        sw.WriteLine($"Start file deployment from {directory}");

        // Each client logs in over explicit TLS.
        using (var client = new FluentFTP.FtpClient(host, username, password)
        {
            EncryptionMode = FluentFTP.FtpEncryptionMode.Explicit
        })
            client
                .Also(it => it.Connect())
                .GetListing("/", FluentFTP.FtpListOption.Recursive)
                .Select(file => file.FullName)
                .Should().BeNullOrEmpty();

        sw.WriteLine($"Start FTP transfer from {directory}");
        string[] publishFiles = Directory.GetFiles(directory);

        // Retries forever while the failure wraps an FtpAuthenticationException, waiting five
        // seconds between tries; any other exception is rethrown.
        Thread.Sleep(1000);
        while (true)
            try
            {
                FileSystem.Upload(host, username, password, directory, publishFiles);
                sw.WriteLine($"{publishFiles.Length} files transferred.");
                break;
            }
            catch (Exception exception)
            {
                if (exception.InnerException is not FluentFTP.FtpAuthenticationException)
                    throw;

                sw.WriteLine($"Retry {exception.Message}: {exception.InnerException.Message}");
                Thread.Sleep(5000);
            }

        // The recursive listing counts every remote entry, directories included, against the
        // top-level local file count, so both must match exactly.
        using (var client = new FluentFTP.FtpClient(host, username, password)
        {
            EncryptionMode = FluentFTP.FtpEncryptionMode.Explicit
        })
            publishFiles.Length.Should().Be(client
                .Also(it => it.Connect())
                .GetListing("/", FluentFTP.FtpListOption.Recursive)
                .Select(file => file.FullName)
                .Count());

        Thread.Sleep(1000);
        sw.WriteLine($"Files: {publishFiles.Length} checked.");

        sw.WriteLine("Start app and TLS proxy...");
        status = new FtpCmd(host, username, password).Start();

        // Each process gives a status line plus a blank line; exit code 0 is omitted, so "app:
        // Stdout: ok" shows a clean start.
        var processLines = status
            .SelectMany(process => new[]
            {
                $"{process.Arg0}: Stdout: {process.Stdout}{(process.ExitCode == 0 ? string.Empty : process.ExitCode.ToString())}",
                string.Empty
            })
            .Aggregate(string.Empty, (report, line) => report + Environment.NewLine + line);
        if (!processLines.IsNullOrEmpty())
            sw.WriteLine(processLines);
        // This passes only when Start returned no entries, because each entry adds at least a
        // newline.
        status.Select(p => $"{p.CommandLine}: {p.Stdout}{p.ExitCode}")
            .Aggregate(string.Empty,
                (report, line) => report + Environment.NewLine + line).Should().BeNullOrEmpty();

        sw.WriteLine($"{nameof(DeployFtpService)}.{nameof(Deploy)} done.");
    }
}
