using ApiCore.Web;
using ApiCore.Web.Controllers;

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
