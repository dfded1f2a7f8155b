using ApiCore.Common;
using Google.Cloud.SecretManager.V1;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;

namespace ApiCore.Tests;

/// <summary>
/// Runs against the Secret Manager stand-in and the secrets that test.sh gives it.
/// </summary>
public class SecretManagerTests
{
    private static readonly string Credentials = Environment.GetEnvironmentVariable("GOOGLE_APPLICATION_CREDENTIALS");

    [Fact]
    public void AddGoogleSecretsManagerAddsTheSecretUnderNestedKeys()
    {
        var configuration = new ConfigurationBuilder().AddGoogleSecretsManager<JObject>(Credentials, "nested").Build();

        configuration["Db:Host"].Should().Be("db.local");
        // Array items take their index as the last key part, so Ports:1 is the second port.
        configuration["Db:Ports:1"].Should().Be("5433");
    }

    [Fact]
    public void AddGoogleSecretsManagerLeavesTheBuilderUnchangedForAnUnknownSecret()
    {
        new ConfigurationBuilder().AddGoogleSecretsManager<JObject>(Credentials, "unknown").Sources.Should().BeEmpty();
    }

    [Fact]
    public void SourceLoadsTheLatestVersionUnderAppSettings()
    {
        var configuration = new ConfigurationBuilder().Add(new SecretManagerConfigurationSource(Credentials, "flat")).Build();

        configuration["AppSettings:ApiKey"].Should().Be("new");
    }

    [Fact]
    public void ProviderWithAReadyClientLoadsOnlyWithAProjectId()
    {
        var client = new SecretManagerServiceClientBuilder { CredentialsPath = Credentials }.Build();
        var provider = new SecretManagerConfigurationProvider(client, "test-project", "flat");
        var withoutProject = new SecretManagerConfigurationProvider(client, "", "flat");

        provider.Load();
        withoutProject.Load();

        provider.TryGet("AppSettings:ApiKey", out var value).Should().BeTrue();
        value.Should().Be("new");
        // With an empty project id, Load leaves the provider with no keys even at the root.
        withoutProject.GetChildKeys([], null).Should().BeEmpty();
    }
}
