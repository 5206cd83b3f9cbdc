/*
 * Three plain parameter holders whose public fields default to null, zero or Guid.Empty until a
 * caller sets them.
 */
using System;

namespace Soldevio.Remote
{
    public class GetDirectionsForUserParameters
    {
        public string CurrentUIlanguage = null;
    }

    public class GetTopicsForUserParameters
    {
        public string CurrentUIlanguage = null;
        public Int32 DirId = 0;
    }

    public class P4TTranslateFormatParameters
    {
        public string Text = null;
        public Int32 DirId = 0;
        public Guid Topic = Guid.Empty;
    }

}
