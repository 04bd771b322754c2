/*
 * A stand-in for Windows' shlwapi, for running the library under Mono on Linux: it holds only
 * StrCmpLogical, which LogicalComparer calls. Mono loads it as libshlwapi.so from the folder of
 * Ignition.dll and passes the strings as UTF-8.
 *
 * Runs of digits compare by their numeric value, so "a2" sorts before "a10"; other characters
 * compare without regard to case. Returns below zero, zero or above zero.
 */
#include <ctype.h>

int StrCmpLogical(const char *x, const char *y)
{
	while (*x && *y)
	{
		if (isdigit((unsigned char)*x) && isdigit((unsigned char)*y))
		{
			/* Leading zeros add nothing; then the longer run is the larger number, and runs of
			   the same length compare digit by digit. */
			while (*x == '0')
				x++;
			while (*y == '0')
				y++;
			const char *xs = x, *ys = y;
			while (isdigit((unsigned char)*x))
				x++;
			while (isdigit((unsigned char)*y))
				y++;
			if (x - xs != y - ys)
				return x - xs < y - ys ? -1 : 1;
			for (; xs < x; xs++, ys++)
				if (*xs != *ys)
					return *xs < *ys ? -1 : 1;
		}
		else
		{
			int a = tolower((unsigned char)*x), b = tolower((unsigned char)*y);
			if (a != b)
				return a < b ? -1 : 1;
			x++;
			y++;
		}
	}
	return *x ? 1 : *y ? -1 : 0;
}
