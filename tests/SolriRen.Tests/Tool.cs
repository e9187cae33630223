using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace SolriRen.Tests
{
    /// <summary>Runs the built tool as its users do: a process with arguments, whose output is read.</summary>
    static class Tool
    {
        public static string Run(params string[] args)
        {
            using (Process process = Start("SolriRen.dll", args))
            {
                // A run that hangs is ended after a minute, and what it printed so far is returned.
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(60000))
                    process.Kill();
                return output.Result;
            }
        }

        /// <summary>Starts a program built beside the tests, with its standard output read as UTF-8.</summary>
        public static Process Start(string program, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            start.RedirectStandardOutput = true;
            start.StandardOutputEncoding = Encoding.UTF8;
            return Process.Start(start);
        }
    }
}
