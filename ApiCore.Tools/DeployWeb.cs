/*
 * Runs DeployFtpService.Deploy as an xUnit fact, so a test runner can start deployment.
 */
using ApiCore.Deploy.UploadToWeb;
using Xunit;
using Xunit.Abstractions;

namespace ApiCore.Tools;

public class DeployWeb
{
    [Fact(DisplayName = "Deploy"), Trait("Name", "Deploy")]
    public void DeployToWebServer()
    {
        DeployFtpService.Deploy();
    }
}
