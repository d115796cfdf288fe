/*
 * Tests MachineName through its public members. They cover the display name with and without a
 * domain, ordering, case-insensitive equality and hashing, the fixed local machine, and renaming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Xunit;

namespace SPIStdBaseWLib.Tests
{
    public class MachineNameTests
    {
        [Fact]
        public void DisplayNameIncludesTheDomainOnlyWhenAskedAndPresent()
        {
            MachineName Name = new MachineName("CORP", "pc1");
            Assert.Equal("pc1", Name.DisplayName);
            Name.IncludeDomainInDisplayName = true;
            Assert.Equal(@"CORP\pc1", Name.DisplayName);
            // A name without a domain shows only the computer name, even with the flag on.
            Assert.Equal("pc2", new MachineName("pc2") { IncludeDomainInDisplayName = true }.DisplayName);
        }

        [Fact]
        public void OrderComparesDomainsWhenBothHaveOneThenComputerNamesIgnoringCase()
        {
            List<MachineName> Names = new List<MachineName>
            {
                new MachineName("b", "a"),
                new MachineName("A", "z"),
                new MachineName("a", "B")
            };
            // Domains compared ignoring case put both "A"/"a" entries before "b". Between those
            // two, "B" sorts before "z" ignoring case, giving B, z, a.
            Names.Sort();
            Assert.Equal(new[] { "B", "z", "a" }, Names.Select(Name => Name.ComputerName));
            // When one side has no domain, only computer names are compared, so CompareTo returns
            // 0 for "x\PC" and "pc".
            Assert.Equal(0, new MachineName("x", "PC").CompareTo(new MachineName("pc")));
        }

        [Fact]
        public void EqualsAndHashCodeMatchNamesRegardlessOfCase()
        {
            // Three remain: corp\pc1, other\pc1 and pc2. CORP\PC1 matches corp\pc1, PC1 with no
            // domain matches an entry by computer name, and Pc2 matches pc2.
            HashSet<MachineName> Names = new HashSet<MachineName>(new MachineName())
            {
                new MachineName("corp", "pc1"),
                new MachineName("CORP", "PC1"),
                new MachineName("other", "pc1"),
                new MachineName("PC1"),
                new MachineName("pc2"),
                new MachineName("Pc2")
            };
            Assert.Equal(3, Names.Count);
            Assert.True(new MachineName().Equals(new MachineName("corp", "pc1"), new MachineName("PC1")));
        }

        [Fact]
        public void LocalMachineIsThisHostAndCannotBeRenamed()
        {
            // The expected domain falls back to the machine name when no DNS domain is reported.
            string Domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            Assert.Equal(Environment.MachineName, MachineName.LocalMachineName);
            Assert.Equal(Environment.MachineName, MachineName.LocalMachineClusterName);
            Assert.Equal(string.IsNullOrWhiteSpace(Domain) ? Environment.MachineName : Domain, MachineName.GetComputerDomainName());

            MachineName Local = MachineName.LocalMachine;
            Assert.Equal(Environment.MachineName, Local.ComputerName);
            Assert.Throws<ApplicationException>(() => Local.ComputerName = "renamed");
            Assert.Throws<ApplicationException>(() => Local.DomainName = "renamed");
            // Assigning the unchanged name does not throw.
            Local.ComputerName = Environment.MachineName;
        }

        [Fact]
        public void RenamedMachineComparesUnderItsNewName()
        {
            MachineName Name = new MachineName("corp", "old");
            Assert.Equal("OLD", Name.ComputerNameUpper);
            Name.ComputerName = "new";
            Name.DomainName = "other";
            // After renaming, equality and ordering use the new names, ignoring case.
            Assert.True(Name.Equals(Name, new MachineName("OTHER", "NEW")));
            Assert.Equal(0, Name.CompareTo(new MachineName("Other", "New")));
        }
    }
}
