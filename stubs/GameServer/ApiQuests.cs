// Stand-in for the game's server: the calls of the jobs of stages, star rewards, promotion, weekly/event/challenge quests, hard mode, Dark Lair.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddQuestRoutes()
    {
    }
}
