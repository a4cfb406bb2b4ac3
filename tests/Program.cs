using System.Threading;
using Xunit.Runner.InProc.SystemConsole;

// The tests' entry point, in place of the one xunit generates. After the run, xunit's exit
// watchdog starts a timer on a pool thread; Mono can abort if it shuts down at that moment, so
// the watchdog gets a moment to start first.
static class Program
{
    static int Main(string[] p_Args)
    {
        int result = ConsoleRunner.Run(p_Args).GetAwaiter().GetResult();
        Thread.Sleep(200);
        return result;
    }
}
