namespace Melretro.BelreTor.Common.Helpers
{
  /// <summary>
  /// Indicates what version of SQL the Sql library is working against.
  /// </summary>
  public enum SSVer_e
  {
    /// <summary>
    /// Members equal the major version number; unknown is zero, the default.
    /// </summary>
    SS_Unknown = 0,
    SS_7 = 7,
    SS_2000 = 8,
    SS_2005 = 9,
    SS_2008 = 10
  }
}
