using System;

namespace Example
{
    /// <summary>Prints what changes in the game from frame to frame: the turn and its count.</summary>
    public static class Report
    {
        static TurnManager.TurnType lastTurn;
        static int lastCount = -1;

        public static void Frame()
        {
            TurnManager turns = TurnManager.Instance;
            if (turns == null) return;
            if (turns.CurrentTurn == lastTurn && turns.TurnCount == lastCount) return;
            lastTurn = turns.CurrentTurn;
            lastCount = turns.TurnCount;
            Console.WriteLine("[turn] " + lastTurn + " turn, turn count " + lastCount);
        }
    }
}
