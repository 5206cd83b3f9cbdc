/*
 * JSON parameters for the GetDirectionsForUser command, holding only a UI culture name.
 */
namespace Soldevio.Remote
{
	public class GetDirectionsForUserParameters
	{
		public string CurrentUIlanguage;
	}
}
