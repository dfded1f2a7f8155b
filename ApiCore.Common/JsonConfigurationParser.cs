using System.Text;
using Microsoft.Extensions.Configuration;

namespace ApiCore.Common;

/// <summary>
/// Turns a JSON object into configuration pairs: nested names joined with ':', array items keyed
/// by their index, values as strings.
/// </summary>
public static class JsonConfigurationParser
{
    public static IEnumerable<KeyValuePair<string, string>> Parse(string json) =>
        new ConfigurationBuilder()
            .AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(json)))
            .Build()
            .AsEnumerable()
            .Where(pair => pair.Value != null);
}
