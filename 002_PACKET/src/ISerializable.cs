/*
 * Contract for objects turned into and rebuilt from string-keyed dictionaries.
 */
using System.Collections.Generic;

public interface ISerializable
{
	Dictionary<string, object> Serialize();

	void Deserialize(Dictionary<string, object> dic);
}
