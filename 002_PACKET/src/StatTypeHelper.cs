/*
 * Caches the text names of the float and int stat enums and maps each name back to its enum, so
 * stat names from data can be turned into typed stats. Init fills all three tables and must run
 * before StatTypeName or ConvertStatType, which only read them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StatTypeHelper
{
    private static string[] CachedFloatStatTypeName;		
    private static string[] CachedIntStatTypeName;

    // Id, StatType
    private static Dictionary<string, Type> StatTypeDict;

    public static void Init()
    {
        {
            // Sized MAX + 1 so the MAX value itself also gets a cached name; each slot is indexed
            // by the enum's integer value.
            int cachedCount = (int)FloatStatType.MAX + 1;
            CachedFloatStatTypeName = new string[cachedCount];

            int i;
            FloatStatType stat;
            for (i = 0; i < cachedCount; i++)
            {
                stat = (FloatStatType)i;
                CachedFloatStatTypeName[i] = stat.ToString();
            }

            cachedCount = (int)IntStatType.MAX + 1;
            CachedIntStatTypeName = new string[cachedCount];

            IntStatType intStat;
            for (i = 0; i < cachedCount; i++)
            {
                intStat = (IntStatType)i;
                CachedIntStatTypeName[i] = intStat.ToString();
            }
        }


        int floatStatTypeMax = CachedFloatStatTypeName.Length;
        int intStatTypeMax = CachedIntStatTypeName.Length;
        StatTypeDict = new Dictionary<string, Type>();
        for (int i = 0; i < floatStatTypeMax; i++)
        {
            FloatStatType floatStatType = (FloatStatType)i;
            string key = floatStatType.ToString();
            // MAX is left out of the lookup, and the ContainsKey check means a name present in
            // both enums keeps its float mapping, since the float loop runs first.
            if (floatStatType < FloatStatType.MAX && StatTypeDict.ContainsKey(key) == false)
            {
                StatTypeDict.Add(key, typeof(FloatStatType));
            }
        }
        for (int i = 0; i < intStatTypeMax; i++)
        {
            IntStatType intStatType = (IntStatType)i;
            string key = intStatType.ToString();
            if (intStatType < IntStatType.MAX && StatTypeDict.ContainsKey(key) == false)
            {
                StatTypeDict.Add(key, typeof(IntStatType));
            }
        }
    }

    public static string StatTypeName(FloatStatType floatStat)
    {
        // Indexed by the enum's integer value, so a value outside 0..MAX throws
        // IndexOutOfRangeException.
        return CachedFloatStatTypeName[(int)floatStat];
    }

    public static string StatTypeName(IntStatType intStat)
    {
        return CachedIntStatTypeName[(int)intStat];
    }

    public static void ConvertStatType(string statTypeString, out IntStatType intType, out FloatStatType floatType)
    {
        // Both outputs start as None; at most one is overwritten, and an unknown name logs an
        // error and leaves both as None.
        intType = IntStatType.None;
        floatType = FloatStatType.None;

        Type type = null;
        if (StatTypeDict.TryGetValue(statTypeString, out type))
        {
            if (type == typeof(IntStatType))
            {
                intType = (IntStatType)System.Enum.Parse(typeof(IntStatType), statTypeString);
            }
            else if (type == typeof(FloatStatType))
            {
                floatType = (FloatStatType)System.Enum.Parse(typeof(FloatStatType), statTypeString);
            }
            else
            {
                GLog.Debug.LogError("error ConvertStatType: " + statTypeString);
            }
        }
        else
        {
            GLog.Debug.LogError("error ConvertStatType: " + statTypeString);
        }
    }
}
