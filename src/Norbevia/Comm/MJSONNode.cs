using System;

namespace Norbevia.Comm {
	/// <summary>
	/// Explicit values start at 1; Custom uses 0xFF, outside the 1 to 7 range.
	/// </summary>
	public enum JSONNodeType : int {
        Array       = 1,
        Object      = 2,
        String      = 3,
        Number      = 4,
        NullValue   = 5,
        Boolean     = 6,
        None        = 7,
        Custom      = 0xFF,
    }

    public enum JSONTextMode : int {
        Compact,
        Indent
    }
}
