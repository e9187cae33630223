using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace SolriRen.Tests
{
    /// <summary>Runs the built tool as its users do: a process with arguments, whose output is read.</summary>
    static class Tool
    {
        public static string Run(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SolriRen.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            start.RedirectStandardOutput = true;
            start.StandardOutputEncoding = Encoding.UTF8;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
