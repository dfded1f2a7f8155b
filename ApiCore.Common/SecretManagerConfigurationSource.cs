/*
 * Supplies configuration values from a Google Secret Manager secret. The source keeps a credential
 * file path and a secret name, and when the configuration builder calls Build it creates a
 * provider with them. The provider sets up its client and project id in its constructor. Load
 * later fetches the secret's latest version and stores each JSON field under the AppSettings
 * section.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Google.Cloud.SecretManager.V1;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace ApiCore.Common
{
    public static partial class SecretManagerConfigurationExtensions
    {
        /// <summary>
        /// Serializes the instance as JSON, which JsonConfigurationParser flattens into pairs.
        /// </summary>
        private static string FlattenJson<T>(T instance) => JsonConvert.SerializeObject(instance);
    }

    public class SecretManagerConfigurationSource : IConfigurationSource
    {
        public SecretManagerConfigurationSource(string credentialFilePath, string secretName)
        {
            this.credentialFilePath = credentialFilePath;
            this.secretName = secretName;
        }

        private string credentialFilePath;
        private string secretName;

        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            return new SecretManagerConfigurationProvider(credentialFilePath, secretName);
        }
    }

/// <summary>
/// ConfigurationProvider for Google SecretManager
/// </summary>
public class SecretManagerConfigurationProvider : ConfigurationProvider
{
    private readonly SecretManagerServiceClient _client;
    private readonly string _projectId;
    private string secretName;

    /// <summary>
    /// Reads the credential file once and uses the text both as the client's credentials and to
    /// look up project_id; file-read and JSON-parse errors surface from this constructor.
    /// </summary>
    public SecretManagerConfigurationProvider(string credentialFilePath, string secretName)
    {
        this.secretName = secretName;
        var builder = new SecretManagerServiceClientBuilder();
        var jsonCred = File.ReadAllText(credentialFilePath);
        var credentialMap =
        JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonCred) ?? new Dictionary<string, string>();
        builder.JsonCredentials = jsonCred;
        _client = builder.Build();
        // Without a project_id entry the fixed fallback name is used, so Load still queries rather
        // than returning early.
        _projectId = credentialMap.GetValueOrDefault("project_id") ?? "example-project";
    }

    /// <summary>
    /// Uses an already-built client and project id, with no credential file involved.
    /// </summary>
    public SecretManagerConfigurationProvider(SecretManagerServiceClient client, string projectId, string secretName)
    {
        _client = client;
        _projectId = projectId;
        this.secretName = secretName;
    }

    public override void Load()
    {
        // Reachable only through the second constructor with a null or empty project id; Load then
        // adds no keys.
        if (string.IsNullOrEmpty(_projectId))
        {
            return;
        }
        var secret = _client.GetSecret(new SecretName(_projectId, secretName));
        // The "latest" alias selects the newest version of the secret that was just looked up.
        var version = new SecretVersionName(secret.SecretName.ProjectId, secret.SecretName.SecretId, "latest");
        var secretValue = _client.AccessSecretVersion(version);
        var payload = secretValue.Payload.Data.ToStringUtf8();
        // The payload must be a JSON object with string values; a payload of JSON null yields an
        // empty map and no keys.
        var valueMap =
            JsonConvert.DeserializeObject<Dictionary<string, string>>(payload) ?? new Dictionary<string, string>();
        foreach (var keyValue in valueMap)
        {
            // For example, {"DbHost":"db1"} becomes the key AppSettings:DbHost with the value db1.
            Set($"AppSettings:{keyValue.Key}", keyValue.Value);
        }
    }

    private static string NormalizeDelimiter(string key)
        => key.Replace("__", ConfigurationPath.KeyDelimiter);
}
}
