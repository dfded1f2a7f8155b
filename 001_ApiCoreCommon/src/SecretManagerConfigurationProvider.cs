using Google.Cloud.SecretManager.V1;
using Microsoft.Extensions.Configuration;

namespace ApiCore.Common;

/// <summary>
/// Builds a provider that loads no keys.
/// </summary>
public class SecretManagerConfigurationSource:IConfigurationSource
{
    public IConfigurationProvider Build(IConfigurationBuilder builder)
    {
        return new SecretManagerConfigurationProvider();
    }
}

public class SecretManagerConfigurationProvider:ConfigurationProvider
{
    /// <summary>
    /// Leaves Data empty, so this provider supplies no settings.
    /// </summary>
    public override void Load()
    {
       
    }
}
