using ApiCore.Web.Models;

namespace ApiCore.Web;

/// <summary>
/// Registers and maps the controllers, and gives AppSettings the app's configuration.
/// </summary>
public class Startup
{
    public Startup(IConfiguration configuration)
    {
        AppSettings.Instance = new AppSettings(configuration);
    }

    public void ConfigureServices(IServiceCollection services) => services.AddControllers();

    public void Configure(IApplicationBuilder app)
    {
        app.UseRouting();
        app.UseEndpoints(endpoints => endpoints.MapControllers());
    }
}
