/*
 * Reads machine names from the command line and prints them after the local machine's name. An
 * argument with a backslash becomes a domain and computer pair, and any other argument becomes a
 * computer name alone. Every name is set to show its domain before the list is sorted and reduced
 * to distinct names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SPIStdBaseWLib;

namespace MachineNames
{
    // Prints the local machine's name, then the names given, in MachineName's order, each match shown once.
    internal static class Program
    {
        private static void Main(string[] Args)
        {
            MachineName Local = MachineName.LocalMachine;
            Console.WriteLine("Local machine: " + Local.DisplayName);
            // DisplayName is read again after the flag is set, so the two lines show the local
            // name without and then with its domain.
            Local.IncludeDomainInDisplayName = true;
            Console.WriteLine("With its domain: " + Local.DisplayName);
            if (Args.Length == 0)
            {
                Console.WriteLine(@"Usage: MachineNames COMPUTER|DOMAIN\COMPUTER ...");
                return;
            }
            List<MachineName> Names = new List<MachineName>();
            foreach (string Arg in Args)
            {
                // A count of 2 splits only at the first backslash, so "A\B\C" gives domain "A" and
                // computer "B\C", and an argument with no backslash yields one part.
                string[] Parts = Arg.Split('\\', 2);
                MachineName Name = Parts.Length == 2
                    ? new MachineName(Parts[0], Parts[1])
                    : new MachineName(Arg);
                Name.IncludeDomainInDisplayName = true;
                Names.Add(Name);
            }
            Names.Sort();
            // A default MachineName serves as the equality comparer, and the tests show it matches
            // names regardless of case.
            foreach (MachineName Name in Names.Distinct(new MachineName()))
            {
                Console.WriteLine(Name.DisplayName);
            }
        }
    }
}
