using System;

namespace Tests.Start
{
    // A test class whose each test runs its own session from the README's start: the session is disposed and the
    // village HUD's statics reset after each test.
    public abstract class VillageTest : IDisposable
    {
        private protected readonly StartSession _s;

        protected VillageTest() : this(null)
        {
        }

        protected VillageTest(Action before) : this(before, 0)
        {
        }

        // before: what is set before the session starts; relayPort: as StartSession's (the chat client dials 1997).
        protected VillageTest(Action before, int relayPort)
        {
            if (before != null)
            {
                before();
            }
            _s = new StartSession(relayPort);
        }

        // A new account in the village with its warrior, made through the HUD's menu and the creation scene; the first
        // leader's scenario is passed (a scenario running counts as a tutorial widget, and the team window then keeps
        // no team).
        private protected void ToVillageWithWarrior()
        {
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Brann");
        }

        public virtual void Dispose()
        {
            _s.Dispose();
            VillageHud.ResetForLogout();
        }
    }
}
