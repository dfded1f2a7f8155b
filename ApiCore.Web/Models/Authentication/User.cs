/*
 * Carries a user's identity, name, and password hash with its salt; Id may be null.
 */
namespace ApiCore.Web.Models.Authentication;

public class User
{
    public int? Id { get; set; }
    public string EmailAddress { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string PasswordHash { get; set; }
    public string PasswordSalt { get; set; }
}
