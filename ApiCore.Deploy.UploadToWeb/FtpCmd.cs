using System.Text.Json;
using FluentFTP;

namespace ApiCore.Deploy.UploadToWeb;

/// <summary>
/// Runs the host's process commands as FTP SITE commands; each line of the host's multi-line
/// reply is one JSON item.
/// </summary>
public class FtpCmd(string host, string username, string password)
{
    public record Item(string Name, string CmdLine, string Arg0, string CommandLine, string Stdout, int? ExitCode);

    /// <summary>
    /// The processes the host runs.
    /// </summary>
    public List<Item> Status() => Site("PS");

    /// <summary>
    /// Stops the processes whose command line holds text; the items report what went wrong.
    /// </summary>
    public List<Item> Kill(string text) => Site($"KILL {text}");

    /// <summary>
    /// Starts the uploaded app; the items report what went wrong.
    /// </summary>
    public List<Item> Start() => Site("START");

    private List<Item> Site(string command)
    {
        using var client = new FtpClient(host, username, password) { EncryptionMode = FtpEncryptionMode.Explicit };
        client.Connect();
        var reply = client.Execute($"SITE {command}");
        if (!reply.Success)
            throw new FtpCommandException(reply);
        return (reply.InfoMessages ?? string.Empty).Split('\n')
            .Where(line => line.StartsWith('{'))
            .Select(line => JsonSerializer.Deserialize<Item>(line))
            .ToList();
    }
}
