/*
 * A loading screen that reports itself as a tool. It overrides Awake, Start, OnEnable, OnDestroy
 * and Update with empty bodies, so the base versions of these never run.
 */
using UnityEngine;

public class UILoadingTool : UILoadingBase
{
    protected override bool IsLoadingTool()
    {
        return true;
    }

    protected override void Awake()
    {

    }

    protected override void Start()
    {

    }

    protected override void OnEnable()
    { 
    }

    protected override void OnDestroy()
    {

    }

    protected override void Update()
    {
    }
}
