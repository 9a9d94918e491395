namespace Mivivik.Delegates
{
  /// <summary>
  /// Compares items of two types: negative when first comes before second, zero when they pair,
  /// positive when first comes after second.
  /// </summary>
  public delegate int ComparisonHandler<in T1, in T2>(T1 first, T2 second);
}
