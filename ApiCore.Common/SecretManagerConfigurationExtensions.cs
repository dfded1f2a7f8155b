using Google.Cloud.SecretManager.V1;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace ApiCore.Common;

public static partial class SecretManagerConfigurationExtensions
{
    /// <summary>
    /// Reads the named secret as JSON of type T and adds its flattened key/value pairs to the
    /// builder; on any failure the builder comes back unchanged.
    /// </summary>
    public static IConfigurationBuilder AddGoogleSecretsManager<T>(
        this IConfigurationBuilder configurationBuilder,
        string credentialFilePath,
        string secretName
    )
    {
        // Google Cloud secretting manager client
        var client = new SecretManagerServiceClientBuilder
        {
            CredentialsPath = credentialFilePath
        }.Build();

        // Fetch the secret manager name 
        var projectId = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(credentialFilePath))["project_id"];
        var name = new SecretVersionName(projectId, secretName, "latest");

        AccessSecretVersionResponse result;
        
        // Try if the secret configuration is defined
        try
        {
            // Any exception, from credentials or lookup alike, is swallowed, so a missing or
            // unreadable secret never stops startup.
            result = client.AccessSecretVersion(name);
        }
        catch
        {
            return configurationBuilder;
        }
        

        var secretString = result.Payload.Data.ToStringUtf8();


        // Check if any error occurs

        if (secretString == null) return configurationBuilder;
        
        // Deserialize the user secret
        var typedInstance = JsonConvert.DeserializeObject<T>(secretString);

        // A JSON literal null yields no instance; nothing is added then.
        if (typedInstance == null) return configurationBuilder;


        // Serialize it like an flat json object
        var flatConfigs = SecretManagerConfigurationExtensions.FlattenJson(typedInstance);

        // Convert json to dictionary
        var parsedConfigs = JsonConfigurationParser.Parse(flatConfigs);

        // Save all the config in memory
        foreach (var microsoftConfig in parsedConfigs)
        {
            // Each pair becomes its own in-memory source, so a later source overrides earlier ones
            // for the same key.
            configurationBuilder.AddInMemoryCollection(new Dictionary<string, string>()
            {
                { microsoftConfig.Key, microsoftConfig.Value }
            });
        }

        return configurationBuilder;
    }
}
