// Stand-in for the game's server: the calls of the jobs of skills and training, gacha, shops and packages.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddShopRoutes()
    {
    }
}
