using Microsoft.AspNetCore.Mvc;

namespace ApiCore.Web.Controllers;

[ApiController, Route("[controller]")]
public class DeploymentInfoController : ControllerBase
{
    /// <summary>
    /// Fixed at its first read, which Program.cs makes at start.
    /// </summary>
    public static Lazy<DateTime> DeploymentTime { get; } = new(() => DateTime.Now);

    [HttpGet]
    public DateTime Get() => DeploymentTime.Value;
}
