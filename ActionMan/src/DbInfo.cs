/*
 * Holds a database's name, config entry name and type, and resolves its connection string lazily:
 * first built from the server variables, otherwise read from a config file, then cached until
 * reassigned.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace ActionMan
{
  public class DbInfo
  {
    string _cs;
    public string Name { get; set; }
    public string CSName { get; set;}
    public string CS
    {
      get
      {
        if (string.IsNullOrEmpty(_cs))
        {
          string connectionString = ProgramLib.MakeCS(Name);
          if (string.IsNullOrEmpty(connectionString))
            // example: .../SOLDEVIO/Clients/Desktop/Soldevio.Desktop.exe.config
            connectionString = (from element in XDocument.Load(ProgramLib.AnyConfigPath).Descendants("add") where (string)element.Attribute("name") == CSName select element).Single().Attribute("connectionString").Value;
          _cs = connectionString;
        }
        return _cs;
      }
      set
      {
        _cs = value;
      }
    }
    public int Type { get; set;}

  }
}
