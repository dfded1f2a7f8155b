/*
 * Formats a stopwatch's elapsed milliseconds as a bracketed prefix or a timed console line.
 */
using System;
using System.Diagnostics;

namespace ApiCore.Tools;

public static class StopwatchExtension
{
    public static string ToPrefix(this Stopwatch sw)
    {
        // Running watches give whole ms; a stopped watch's fraction is rounded by n0, so 1234.6
        // prints "(1,235 ms)".
        var ms = sw.IsRunning ? sw.ElapsedMilliseconds : sw.Elapsed.TotalMilliseconds;
        return $"({ms:n0} ms)";
    }

    public static void WriteLine(this Stopwatch sw, string msg)
    {
        var ms = sw.IsRunning ? sw.ElapsedMilliseconds : sw.Elapsed.TotalMilliseconds;
        Console.WriteLine($@"{ms:n0} ms: {msg}");
    }
}
