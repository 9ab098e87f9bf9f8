// Stand-ins for the debug console's hooks; the console that raises them is not here, the start
// program's `debug` command raises them.
using System;

public static class DebugCommands
{
	public static Action OnClearPrefs;
	public static Action<int> OnAddMoney;
}

public static class pP2583SFohN6232dqF1857OlUA
{
	public static Action OnWinLevel;
}
