// Stand-in for the game's server: the calls of the jobs of achievements, daily missions, attendance, events, request jobs.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddRewardRoutes()
    {
    }
}
