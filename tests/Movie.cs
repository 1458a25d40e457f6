/*
 * Shared test helpers that make fresh products, build invoke requests in the movie's XML format,
 * capture console output, and play requests through the control. Play writes the requests to a
 * temporary file and sets it as the control's Movie. It then picks the answer lines out of the
 * captured output.
 */
using System;
using System.IO;
using System.Linq;
using AxShockwaveFlashObjects;
using FlashPlayerCommons;
using Xunit;

// The stand-in control prints to the one standard output.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrialFlashPlayer.Tests
{
    internal static class Movie
    {
        public static FlashProductInfo NewProduct()
        {
            // A new random GUID gives each product its own registry key, so no test sees state
            // left by another.
            return new FlashProductInfo { GUID = Guid.NewGuid().ToString("B"), SubGUID = Guid.NewGuid(), Name = "Test", Version = "1", Period = 30, RunCount = 5 };
        }

        public static string Invoke(string name, string arguments = "")
        {
            // Neither the name nor the arguments are escaped, so callers pass plain names and
            // argument XML that is already escaped.
            return "<invoke name=\"" + name + "\" returntype=\"xml\"><arguments>" + arguments + "</arguments></invoke>";
        }

        public static string Capture(Action action)
        {
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Console is restored in finally, so an action that throws does not leave output
                // redirected for later tests.
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        // Plays the requests on the control and gives back its answers.
        public static string[] Play(AxShockwaveFlash control, params string[] requests)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, requests);
            string output = Capture(() => control.Movie = file);
            File.Delete(file);
            // Substring(8) drops the "answer: " prefix, and Trim removes the \r that remains when
            // lines end in \r\n.
            return output.Split('\n').Where(line => line.StartsWith("answer: ")).Select(line => line.Substring(8).Trim()).ToArray();
        }
    }
}
