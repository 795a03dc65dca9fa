/*
 * Maps each color name to a fixed integer from 0 to 20. The codes follow the alphabetical order of
 * the names rather than the order in which they are listed, so moving a line changes nothing.
 */
using UnityEngine;

namespace BelvoTo.Utilities
{
	public enum Colors
	{
        yellow	= 20,
        fuchsia	= 6,
        aqua	= 0,
        maroon	= 12,
        white	= 19,
        purple	= 15,
        silver	= 17,
        lime	= 10,
        navy	= 13,
        red		= 16,
        olive	= 14,
        teal	= 18,
        blue	= 2,
        black	= 1,
        brown	= 3,
        cyan	= 4,
        darkblue= 5,
        green	= 7,
        grey	= 8,
        lightblue=9,
        magenta	= 11
	}
}
