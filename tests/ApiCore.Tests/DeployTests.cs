/*
 * Checks that a deploy whose user secrets hold a host, username and password but no public host
 * fails naming publicHost, and that a stopwatch prefix shows whole milliseconds with the culture's
 * group separator.
 */
using System.Diagnostics;
using System.Globalization;
using ApiCore.Deploy.UploadToWeb;

namespace ApiCore.Tests;

public class DeployTests
{
    [Fact]
    public void DeployNamesAMissingSecret()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        var secrets = Directory.CreateDirectory(Path.Combine(appData, "Microsoft", "UserSecrets", "ApiCore.Deploy.UploadToWeb"));
        File.WriteAllText(Path.Combine(secrets.FullName, "secrets.json"), """{"Host":"localhost","Username":"u","Password":"p"}""");
        Environment.SetEnvironmentVariable("APPDATA", appData);

        FluentActions.Invoking(DeployFtpService.Deploy).Should().Throw<ArgumentNullException>().WithParameterName("publicHost");
    }

    [Fact]
    public void ToPrefixGivesWholeMillisecondsWithSeparators()
    {
        // Invariant culture makes the separator a comma, and sleeping 1100 ms gives a four-digit
        // count such as (1,100 ms).
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var sw = Stopwatch.StartNew();
        Thread.Sleep(1100);
        sw.Stop();

        ApiCore.Tools.StopwatchExtension.ToPrefix(sw).Should().MatchRegex(@"^\(\d,\d{3} ms\)$");
    }
}
