/*
 * Declares an enum-like value pairing a description with a settable integer.
 */
namespace Mivivik.Helpers
{
  public interface IEnumValue
  {
    string Description { get; }
    int ValueInt { get; set; }
  }
} 
