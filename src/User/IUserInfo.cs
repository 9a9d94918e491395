/*
 * Declares read-only user credentials: password, code and whether a user is defined.
 */
namespace Mivivik.User
{
  public interface IUserInfo
  {
    string Password { get; }
    string Code { get; }
    bool IsUserDefined { get; }
  }
}
