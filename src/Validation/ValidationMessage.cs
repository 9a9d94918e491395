namespace Mivivik.Validation
{
    /// <summary>
    /// The result of a validation.
    /// </summary>
    public class ValidationMessage
    {
    }
}
