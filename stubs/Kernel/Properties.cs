// Stand-in for the translation kernel's named settings (Soldevio.Properties), not the product's kernel.
using System.Collections.Generic;

namespace Soldevio
{
	public partial class Properties
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public void SetValue(string name, object value)
		{
			_values[name] = value;
		}
	}
}
