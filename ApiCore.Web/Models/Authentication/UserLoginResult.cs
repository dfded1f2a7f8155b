/*
 * Carries the JWT string produced as the result of a login.
 */
namespace ApiCore.Web.Models.Authentication;

public class UserLoginResult
{
    public string JwtToken { get; set; }
}
