/*
 * JSON parameters for GetTopicsForUser: a UI culture name and the direction id.
 */
using System;

namespace Soldevio.Remote
{
	public class GetTopicsForUserParameters
	{
		public string CurrentUIlanguage;

		public Int32 DirId;
	}
}
