using FluentFTP;

namespace ApiCore.Deploy.UploadToWeb;

public static class FileSystem
{
    /// <summary>
    /// Uploads each file to the FTP root under its path relative to directory. The client connects
    /// within the upload, so a refused login comes as the inner exception of its error.
    /// </summary>
    public static void Upload(string host, string username, string password, string directory, string[] files)
    {
        using var client = new FtpClient(host, username, password) { EncryptionMode = FtpEncryptionMode.Explicit };
        foreach (var file in files)
            client.UploadFile(file, Path.GetRelativePath(directory, file).Replace('\\', '/'), FtpRemoteExists.Overwrite, true);
    }
}
