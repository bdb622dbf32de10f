namespace UI
{
    public static class UISignals
    {
        /// <summary>
        /// Readonly statics: every sender and listener shares these two instances.
        /// </summary>
        public static readonly SignalsFramework.Signal CriticalHp = new SignalsFramework.Signal();
        public static readonly SignalsFramework.Signal HpRestored = new SignalsFramework.Signal();
    }
}

namespace UI_Signals { } //named by GameManager's `using UI_Signals;`, holds nothing
