using System.Net.Http.Json;
using ApiCore.Web;
using ApiCore.Web.Controllers;
using ApiCore.Web.Models;
using Microsoft.AspNetCore.Mvc.Testing;

namespace ApiCore.Tests;

public class WebAppTests
{
    [Fact]
    public async Task AnswersTheDeploymentTimeAndReadsAppSettings()
    {
        Environment.SetEnvironmentVariable("AppSettings__IpGeoLocationApiKey", "from-environment");
        using var factory = new WebApplicationFactory<Startup>();

        var time = await factory.CreateClient().GetFromJsonAsync<DateTime>("/DeploymentInfo");

        time.Should().Be(DeploymentInfoController.DeploymentTime.Value);
        // appsettings.Development.json holds the key blank; a key the app lacks gives null.
        AppSettings.Instance.GoogleMapsApiKey.Should().BeEmpty();
        AppSettings.Instance["Missing"].Should().BeNull();
        // An environment variable overrides the settings file.
        AppSettings.Instance.IpGeoLocationApiKey.Should().Be("from-environment");
    }
}
