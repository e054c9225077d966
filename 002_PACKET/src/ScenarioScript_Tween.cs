/*
 * Turns one scenario tween command, given as a string array, into an iTween call on either a
 * character image or the background image. The target comes from the data's screen position. Key
 * and value pairs from index 2 are parsed into an iTween argument table, and the name at index 1
 * picks the iTween method, with islocal defaulting to true. Init and ActiveTweenOff do nothing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;

public class ScenarioScript_Tween : ScriptableObject
{
	// Use this for initialization
	void Start ()
	{

	}
	
	
	
	public static void Init ()
	{

	}



	public static void ActiveTweenOn( sDataInfo data, string[] tweenData )
	{
		// When a slot is found for data.ePos, its Texture_Character child is moved. With no slot,
		// the window center's Texture_BG child is moved instead.
		GameObject goSubCenter = ScenarioUIMgr.Instance.GetObjectPos( data.ePos );
		GameObject goSubCenter_Move = null;
		if ( goSubCenter == null )
		{
			goSubCenter = ScenarioUIMgr.Instance.GetWindowCenter();
			goSubCenter_Move = goSubCenter.transform.Find("Texture_BG").gameObject;
		}
		else
		{
			goSubCenter_Move = goSubCenter.transform.Find("Texture_Character").gameObject;
		}
		
		Hashtable args = new Hashtable();
		// Key and value pairs start at index 2. Index 1 names the tween and index 0 is not read
		// here. Unknown keys are skipped.
		for (int i = 2; i < tweenData.Length; i += 2)
		{
			switch (tweenData[i])
			{
				case "x":
				case "y":
				case "z":
				case "time":
				case "delay":
					// Parsed with the invariant culture, so a dot is the decimal point; bad input throws.
					args.Add(tweenData[i], float.Parse(tweenData[i + 1], CultureInfo.InvariantCulture));
					break;

				case "onupdate":
				case "looptype":
					args.Add(tweenData[i], tweenData[i + 1]);
					break;

				case "islocal":
					// Only "1" means true; a duplicate key makes Hashtable.Add throw, and this value
					// takes precedence over the default "islocal" added below.
					args.Add(tweenData[i], (int.Parse(tweenData[i + 1]) == 1 ? true : false));
					break;

				case "path":
					// Four comma-separated numbers become two points with z set to 0; for example,
					// "0,0,10,5" gives (0,0,0) and (10,5,0).
					string[] str_split = tweenData[i + 1].ToString().Split(',');
					Vector3[] position = new Vector3[2];

					position[0] = new Vector3(float.Parse(str_split[0], CultureInfo.InvariantCulture), float.Parse(str_split[1], CultureInfo.InvariantCulture));
					position[1] = new Vector3(float.Parse(str_split[2], CultureInfo.InvariantCulture), float.Parse(str_split[3], CultureInfo.InvariantCulture));

					args.Add(tweenData[i], position);
					break;

				case "movetarget":
					string[] str_split1 = tweenData[i + 1].ToString().Split(',');
					// Stores the difference between the given point and the current local position
					// as x and y. For example, "100,50" with a position of (40,10) stores x 60 and
					// y 40. Giving x or y in the same command as well makes Add throw.
					args.Add("x", float.Parse(str_split1[0], CultureInfo.InvariantCulture) - goSubCenter_Move.transform.localPosition.x);
					args.Add("y", float.Parse(str_split1[1], CultureInfo.InvariantCulture) - goSubCenter_Move.transform.localPosition.y);
					break;
			} // switch
		} // for
		
		
		// A name with no case starts no tween. Each case sets islocal to true when the command did
		// not set it.
		switch ( tweenData[1] )
		{
			case "MoveTo":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.MoveTo(goSubCenter_Move.gameObject, args);
				break;
			case "MoveFrom":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.MoveFrom(goSubCenter_Move.gameObject, args);
				break;
			case "MoveUpdate":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.MoveUpdate(goSubCenter_Move.gameObject, args);
				break;
			case "RotateFrom":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.RotateFrom(goSubCenter_Move.gameObject, args);
				break;
			case "RotateTo":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.RotateTo(goSubCenter_Move.gameObject, args);
				break;
			case "RotateUpdate":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.RotateUpdate(goSubCenter_Move.gameObject, args);
				break;
			case "ScaleTo":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.ScaleTo(goSubCenter_Move.gameObject, args);
				break;
			case "ScaleFrom":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.ScaleFrom(goSubCenter_Move.gameObject, args);
				break;
			case "ScaleUpdate":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.ScaleUpdate(goSubCenter_Move.gameObject, args);
				break;
			case "ShakePosition":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.ShakePosition(goSubCenter_Move.gameObject, args);
				break;
			case "ShakeRotation":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.ShakeRotation(goSubCenter_Move.gameObject, args);
				break;
			case "ShakeScale":
				if (!args.ContainsKey("islocal")) args.Add("islocal", true);
				iTween.ShakeScale(goSubCenter_Move.gameObject, args);
				break;
		} // switch
	}
	
	
	
	public static void ActiveTweenOff( GameObject goCenter )
	{

	}
}
