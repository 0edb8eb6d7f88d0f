// Starts the game: dotnet run --project host -- [--data DIR] [--fast] [--controller]
// Reads the player's commands, one a line, from standard input until it ends or the game quits.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

public static class Program
{
    /// <summary>
    /// Parses the flags, builds one Session that writes to standard output, then drives it in one
    /// of two ways: command by command with --fast, or on the real-time clock. End runs after
    /// either loop. An unknown flag returns 2 before any session exists.
    /// </summary>
    public static int Main(string[] args)
    {
        string data = "data";
        bool fast = false;
        bool controller = false;
        for (int i = 0; i < args.Length; i++)
        {
            // The flag takes the next argument as the data directory; a trailing "--data" with
            // nothing after it fails the check and falls through to the usage error.
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                data = args[++i];
            }
            else if (args[i] == "--fast")
            {
                fast = true;
            }
            else if (args[i] == "--controller")
            {
                controller = true;
            }
            else
            {
                Console.Error.WriteLine("usage: host [--data DIR] [--fast] [--controller]");
                return 2;
            }
        }

        Session session = new Session(data, Console.Out, controller);
        if (fast)
        {
            string line;
            // This loop runs no frames of its own; it stops at the end of input or as soon as a
            // command ends the session.
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                session.Command(line);
            }
        }
        else
        {
            RunRealTime(session);
        }
        session.End();
        return 0;
    }

    // Frames run on the clock; a wait holds back the next commands until its game time has passed.
    private static void RunRealTime(Session session)
    {
        // Standard input is read on a pool thread so frames keep running while ReadLine blocks;
        // CompleteAdding lets the loop below tell an empty queue from ended input.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Task.Run(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        Stopwatch clock = Stopwatch.StartNew();
        long frames = 0;
        int waitFrames = 0;
        while (!session.Ended)
        {
            // While a wait is pending, lines stay queued; otherwise every queued line is handled
            // before the next frame, because continue skips the frame step.
            if (waitFrames == 0 && lines.TryTake(out string line))
            {
                // "wait" with no number after it is not a wait and goes to Command as an ordinary
                // line.
                string[] parts = line.Trim().Split(' ');
                if (parts[0] == "wait" && parts.Length > 1)
                {
                    // The seconds are turned into frames, rounded to the nearest frame and to even
                    // on a tie, so a wait of exactly 2.5 frames becomes 2. The invariant culture
                    // keeps "0.5" parsing the same on any locale.
                    waitFrames = (int)Math.Round(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) / Session.FrameTime);
                }
                else
                {
                    session.Command(line);
                }
                continue;
            }
            // Once input has ended and no wait is left, the loop exits without running further
            // frames.
            if (waitFrames == 0 && lines.IsCompleted)
            {
                break;
            }
            session.Frame();
            frames++;
            waitFrames = Math.Max(0, waitFrames - 1);
            // Frame n is due n times FrameTime after the start. The loop sleeps only when it is
            // ahead of that, so after a slow frame the next frames run without sleeping until they
            // catch up.
            int ahead = (int)(frames * Session.FrameTime * 1000.0 - clock.ElapsedMilliseconds);
            if (ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        }
    }
}
