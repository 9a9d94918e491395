/*
 * Checks several helpers and exception types by running them. Switch runs only the first matching
 * case, matches base types only in its inheritance form, and lets a matching case without an
 * action hand over to the next case. The readable exceptions render fixed texts plus the inner
 * message. DataHelper.OrderedIteration merges two sorted sequences. The last test reads embedded
 * resources, starts a script through ShellExecutor and beeps, using DataPath for its files.
 */
using Mivivik.Exceptions;
using Mivivik.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace Mivivik.Tests
{
    public class SwitchTests
    {
        [Fact]
        public void RunsTheFirstMatchingCaseOnly()
        {
            // hit collects each action's output, so the assertion shows both which cases ran and
            // in what order.
            var hit = "";
            Switch.ByType("text")
                .Case<int>(() => hit += "int")
                .Case<string>(s => hit += s)
                .Case<string>(() => hit += "again")
                .Default(() => hit += "default");

            // The int case does not match "text", the first string case runs with the value, and
            // the second string case and Default are skipped.
            Assert.Equal("text", hit);
        }

        [Fact]
        public void MatchesBaseTypesOnlyWithInheritance()
        {
            var hit = "";
            // The plain form matches exact types only, so ArgumentNullException misses
            // ArgumentException and Default adds "default".
            Switch.ByType<ArgumentNullException>()
                .Case<ArgumentException>(() => hit += "base")
                .Default(() => hit += "default");
            // The inheritance form accepts the base class and adds "+base"; no Default is given
            // here.
            Switch.ByTypeWithInheritance(typeof(ArgumentNullException))
                .Case<ArgumentException>(() => hit += "+base");

            Assert.Equal("default+base", hit);
        }

        [Fact]
        public void ACaseWithoutActionFallsThroughToTheNext()
        {
            var hit = "";
            // Case<int>() matches but has no action, so the string case's action runs even though
            // the value is not a string; Default does not run.
            Switch.ByType(typeof(int))
                .Case<int>()
                .Case<string>(() => hit += "string")
                .Default(() => hit += "default");

            Assert.Equal("string", hit);
        }
    }

    public class ExceptionTests
    {
        [Fact]
        public void ReadableErrorsShowTheirMessageAndTheInnerOneWithoutStackTrace()
        {
            // The expected text is the fixed message, an empty line and then the inner message,
            // joined with "\r\n" on any platform and with no stack trace.
            var error = new FileError(new IOException("Disk full."));

            Assert.Equal("Nelze zapisovat.\r\n\r\nDisk full.", error.ToString());
            Assert.Equal("Chybné heslo.", new BadPasswordException().ToString());
            // The arguments are formatted into the given text through its {0} placeholder and
            // appended after the fixed prefix.
            Assert.Equal("Server vám zaslal chybná data. Řádek 3", new BadDataException("Řádek {0}", 3).Message);
            Assert.Contains("Chyba aplikace.", new Bug().ToString());
        }
    }

    public class HelperTests : DataFolderTest
    {
        [Fact]
        public void OrderedIterationPairsEqualItemsAndSkipsANullAction()
        {
            var seen = new List<string>();

            // Both sequences are ascending under the comparer, which parses the strings. 1 has no
            // partner, and its null action is skipped without error. 3 pairs with "3". "2" and "5"
            // go to the second-only action, so the list records the merge order.
            DataHelper.OrderedIteration(new[] { 1, 3, 4 }, new[] { "2", "3", "5" },
                (i, s) => i.CompareTo(int.Parse(s)),
                (i, s) => seen.Add("both " + s),
                null,
                s => seen.Add("second " + s));

            Assert.Equal(new[] { "second 2", "both 3", "second 5" }, seen);
        }

        [Fact]
        public void ReadsResourcesStartsProgramsAndBeeps()
        {
            // Resources are looked up by their full manifest name including the namespace prefix;
            // an unknown name gives null instead of throwing.
            using (var reader = new StreamReader(ResourceHelper.Get(GetType(), "Mivivik.Tests.Greeting.txt")))
                Assert.Equal("Ahoj", reader.ReadToEnd());
            Assert.Null(ResourceHelper.Get(GetType(), "Missing.txt"));

            Directory.CreateDirectory(DataPath);
            var script = Path.Combine(DataPath, "touch.sh");
            var mark = Path.Combine(DataPath, "started");
            // The script relies on sh and chmod; it creates the mark file so the test can see that
            // the program actually ran.
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + mark + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x '" + script + "'").WaitForExit();
            ShellExecutor.Execute(script);
            // Execute does not wait for the process, so the loop polls up to 100 times at 50 ms,
            // about 5 seconds in all.
            for (var i = 0; i < 100 && !File.Exists(mark); i++)
                Thread.Sleep(50);
            Assert.True(File.Exists(mark));

            // The beep is only expected to complete without throwing.
            SoundHelper.ExclamationBeep();
        }
    }
}
