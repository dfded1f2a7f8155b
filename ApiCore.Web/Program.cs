using ApiCore.Web;
using ApiCore.Web.Controllers;
using Microsoft.Extensions.Configuration.Json;

Console.WriteLine($"Starting app at {DeploymentInfoController.DeploymentTime.Value}");

Host.CreateDefaultBuilder(args)
	.ConfigureAppConfiguration((hostingContext, config) =>
	{
		var env = hostingContext.HostingEnvironment;
		
		if (env.EnvironmentName == "Development")
		{
			config.AddJsonFile("appsettings.Development.json", optional: false, reloadOnChange: true);
		}
		else
		{
			config.AddJsonFile("appsettings.json", optional: false, reloadOnChange: true);
		}

		// The file takes the place of the default builder's source for it, so the environment-specific
		// file, user secrets, environment variables and arguments still override it.
		var file = (JsonConfigurationSource)config.Sources[^1];
		config.Sources.RemoveAt(config.Sources.Count - 1);
		config.Sources[config.Sources.IndexOf(config.Sources.First(s => (s as JsonConfigurationSource)?.Path == file.Path))] = file;
	})
	.ConfigureWebHostDefaults(webBuilder =>
	{ 
#if DEBUG
		Console.WriteLine("DEBUG MODE ON");
		webBuilder
			.UseStartup<Startup>()
			.PreferHostingUrls(true)
			.UseUrls("https://localhost:5002");
#else
		webBuilder
			.UseStartup<Startup>()
			.UseKestrel(o =>
			{
				o.ListenLocalhost(5001);
			});
#endif
	}).Build().Run();
