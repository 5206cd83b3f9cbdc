namespace ActionMan
{
  /// <summary>The product's databases; see ProgramLib's table of DbInfo.</summary>
  public enum Db
  {
    Soldevio,
    ED,
    StaticED,
    App,
    Stat
  }
}
