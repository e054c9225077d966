/*
 * Holds a fixed pair of strings in a public two-element array.
 */
using UnityEngine;


public class StringData2 {

	public string[] stringList = new string[2];

}
