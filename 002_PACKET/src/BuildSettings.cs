/*
 * Holds a locale, three host strings, a description and an inspector-hidden development flag as an
 * asset.
 */
using UnityEngine;

public class BuildSettings : ScriptableObject {
    public LocaleType localeType;

    [HideInInspector]
    public bool bDevelopmentMode = false;

    public string baseHost;
    public string relayHost;
    public string relayGameHost;

    public string desc;
}
