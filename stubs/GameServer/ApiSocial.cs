// Stand-in for the game's server: the calls of the jobs of friends, blacklist, guild, tutorial save, support.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddSocialRoutes()
    {
    }
}
