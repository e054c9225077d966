// Stand-in for the game's server: the calls of the jobs of nest raids and board, PVP colosseum and tier test, rankings.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddRealtimeRoutes()
    {
    }
}
