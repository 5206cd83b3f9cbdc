/*
 * JSON parameters for P4TTranslateFormat: the text to translate, a direction id and a topic Guid.
 */
using System;

namespace Soldevio.Remote
{
	public class P4TTranslateFormatParameters
	{
		public string Text;

		public int DirId;

		public Guid Topic;
	}
}
