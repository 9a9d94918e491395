/*
 * Declares validation returning a ValidationMessage, plus a delegate validating one string.
 */
namespace Mivivik.Validation
{
  public interface IValidable
  {
    ValidationMessage Validate();
  }

  public delegate ValidationMessage ValidateStringHandler(string value);

}
