// Stand-in for the game's server: the calls of the jobs of QA cheats, inventory, equipment upgrades, crafting, consumables, costumes.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddItemRoutes()
    {
    }
}
