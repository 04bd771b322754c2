/*
 * Measures elapsed time. An instance starts its stopwatch when built and stops it on Dispose, so a
 * using block times its own body. Unless turned off, the result is printed to the console. Test
 * instead times a given number of runs of an action.
 */
using  System;
using  System.Diagnostics;

namespace Ignition
{

    public class Benchmark
        :  IDisposable
    {
        public Stopwatch Stopwatch { get; private set; }
        public bool ConsoleWriteLine { get; private set; }

        public Benchmark()
            : this(true)
        {
        }

        public Benchmark(bool consoleWriteLine)
        {
            ConsoleWriteLine = consoleWriteLine;
            Stopwatch = new Stopwatch();
            Stopwatch.Start();
        }

        public void Dispose()
        {
            Stopwatch.Stop();
            // Prints the TimeSpan and then whole milliseconds. For example, one and a half seconds
            // shows as 00:00:01.5000000 (1500ms).
            if (ConsoleWriteLine)
                Console.WriteLine("{0} ({1}ms)", Stopwatch.Elapsed.ToString(), Stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// The printed time is the total for all runs, not an average per run. If times is zero or
        /// less, the action never runs.
        /// </summary>
        public static void Test(int times, Action action)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            for (int i = 0; i < times; i++)
                action();
            stopwatch.Stop();
            Console.WriteLine("{0} ({1}ms)", stopwatch.Elapsed.ToString(), stopwatch.ElapsedMilliseconds);
        }
    }

}
