/*
 * Exposes keyed values from the "AppSettings" configuration section, plus two named API key
 * properties.
 */
using Microsoft.Extensions.Configuration;

namespace ApiCore.Web.Models
{
    public class AppSettings
    {
        public static AppSettings Instance { get; set; }
        public  IConfiguration ConfigurationFile { get; set; }

        public string GoogleMapsApiKey => Instance["GoogleMapsApiKey"];
        public string IpGeoLocationApiKey => Instance["IpGeoLocationApiKey"];

        public AppSettings(IConfiguration confFile)
        {
            ConfigurationFile = confFile;
        }

        /// <summary>
        /// Reads through the static Instance, not this object, so Instance must be assigned first;
        /// a missing key gives null.
        /// </summary>
        public string this[string key] => Instance.ConfigurationFile.GetSection("AppSettings")[key];
    }
}
