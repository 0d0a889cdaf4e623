/*
 * Checks the journal text parser on its own. It escapes a window title with Encode and reads it
 * back, splits a call chain into its calls, and joins parts again. It also covers the edge cases
 * of empty brackets, a trailing comma, a stray backslash and a call with no brackets.
 */
using System;
using AddInJournalEngine;
using Xunit;

namespace Tests
{
    public class AddInJournalEngineTests
    {
        [Fact]
        public void JournalTextIsEscapedSplitAndReadBack()
        {
            // The title mixes the characters a line uses as syntax: brackets, a dot, a comma and a
            // backslash.
            var title = @"Save (as). a,b\c";
            var line = "WinformWindow(MainForm," + JournalParser.Encode(title) + ").WinformButton(0,ok).Click()";
            // Only the two dots between calls split the line; the encoded dot inside the title
            // does not, so there are three parts.
            var parts = JournalParser.SplitWithDot(line);
            Assert.Equal(3, parts.Count);
            Assert.Equal("WinformWindow", JournalParser.GetMethodName(parts[0]));
            Assert.Equal(new[] { "MainForm", title }, JournalParser.GetMethodParameters(parts[0]));
            // CombineWithDot(parts, 0, 1) joins parts 0 through 1 and keeps the encoded title as
            // written.
            Assert.Equal("WinformWindow(MainForm," + JournalParser.Encode(title) + ").WinformButton(0,ok)", JournalParser.CombineWithDot(parts, 0, 1));
            // Empty brackets give one empty parameter.
            Assert.Equal(new[] { "" }, JournalParser.GetMethodParameters(parts[2]));
        }

        [Fact]
        public void DecodeKeepsABackslashThatEscapesNothing()
        {
            Assert.Equal(@"a\b", JournalParser.Decode(@"a\b"));
            Assert.Equal(@"end\", JournalParser.Decode(@"end\"));
            // A trailing separator yields a final empty item rather than being dropped.
            Assert.Equal(new[] { "a", "" }, JournalParser.SplitWith("a,", ','));
        }

        [Fact]
        public void ACallWithoutBracketsHasNoMethodName()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => JournalParser.GetMethodName("Click"));
        }
    }
}
