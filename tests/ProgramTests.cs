/*
 * A shared fixture starts the in-memory server on a background thread and then runs the program's
 * entry point twice against it. Each run's console output is captured into a string. The tests
 * check that the first run's output reports the found and listed records with their new names.
 * They also check that the second run's output shows no repeated inserts.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Projekt_RNB_LanraLia.Tests
{
    /// <summary>
    /// Starts the stand-in server on the default port with an empty database, then runs the
    /// program twice against it, with empty input, keeping what each run printed.
    /// </summary>
    public class Pokretanja
    {
        public string Prvo { get; }
        public string Drugo { get; }

        public Pokretanja()
        {
            // The server gets no arguments, so it listens on 27017. Its collections live in a
            // static dictionary, so data written by the first run is still there for the second.
            new Thread(() => Assembly.Load("mongod").EntryPoint.Invoke(null, new object[] { new string[0] })) { IsBackground = true }.Start();
            Prvo = Pokreni();
            Drugo = Pokreni();
        }

        private static string Pokreni()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(""));
            typeof(Kupci).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            return output.ToString();
        }
    }

    public class ProgramTests : IClassFixture<Pokretanja>
    {
        private readonly Pokretanja pokretanja;

        public ProgramTests(Pokretanja pokretanja)
        {
            this.pokretanja = pokretanja;
        }

        [Fact]
        public void Read_FindsTheInsertedSamplesAfterTheRenames()
        {
            Assert.Contains("Pronašao sam:Ostreum j.d.o.o 9321548793 Janjina", pokretanja.Prvo);
            Assert.Contains("Pronašao sam:ĐIDO d.o.o 12542157892 Janjina", pokretanja.Prvo);
            Assert.Contains("Pronašao sam:1 Lubin 70", pokretanja.Prvo);
            Assert.Contains("Pronašao sam:2 Orada 75", pokretanja.Prvo);
            Assert.Contains("Pronašao sam:Ana Anić Ribarica", pokretanja.Prvo);
        }

        [Fact]
        public void ReadAll_ListsWhatTheDatabaseHolds()
        {
            Assert.Contains("Naziv firme:ĐIDO d.o.o\nOib:12542157892", pokretanja.Prvo);
            Assert.Contains("Naziv proizvoda:Mušula\nCijena:12", pokretanja.Prvo);
            Assert.Contains("Ime:Luka\nPrezime:Banović", pokretanja.Prvo);
            // The names the records had before the renames must no longer appear anywhere in the
            // first run's listing.
            Assert.DoesNotContain("Dido d.o.o", pokretanja.Prvo);
            Assert.DoesNotContain("Dagnje", pokretanja.Prvo);
            Assert.DoesNotContain("Ivica", pokretanja.Prvo);
        }

        [Fact]
        public void SecondRun_InsertsAndRenamesNothingAgain()
        {
            // The second listing must show exactly four companies and ĐIDO d.o.o once. The server
            // keeps the first run's documents, so inserting the samples again would have added
            // more entries.
            Assert.Equal(4, Regex.Matches(pokretanja.Drugo, "Naziv firme:").Count);
            Assert.Single(Regex.Matches(pokretanja.Drugo, "Naziv firme:ĐIDO d.o.o"));
        }
    }
}
