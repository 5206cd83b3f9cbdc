// Stand-in for the product's translation kernel, not the kernel itself: a Translator over a given
// DataManager, for the administration tool (ActionMan), which knows its databases' connection strings.
using Soldevio.Data;

namespace Soldevio.Translation
{
	public partial class Translator
	{
		public Translator(DataManager dataManager)
		{
			DataManager = dataManager;
		}
	}
}
