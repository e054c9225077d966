/*
 * Holds a list of int flags, starting empty.
 */
using System.Collections.Generic;

public class AvatarShowFlagSet
{
	public List<int> flagList = new List<int>();
}
