/*
 * Tests turning an exception into an ExceptionInfo and the mail body built from it. A test
 * exception supplies a fixed stack trace, and a helper runs the converter inside a fresh temporary
 * working folder holding a twelve-line file named like a Windows path. This lets the source
 * excerpt be checked without real sources. The expected excerpts mark the failing line in red and
 * show up to two lines either side.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MVCEHS.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Gives the converter the Windows-style CRLF stack trace that it knows.
        /// </summary>
        class TracedException : Exception
        {
            readonly string trace;

            public TracedException(string trace) : base("Boom") { this.trace = trace; }

            /// <summary>
            /// Overriding StackTrace lets each test choose the exact frames and line numbers the
            /// converter parses.
            /// </summary>
            public override string StackTrace { get { return trace; } }
        }

        static ExceptionInfo ConvertInFolderWithHomeCs(string trace)
        {
            // The current directory is process-wide, so it is restored in finally and the
            // temporary folder is removed even if conversion throws.
            string previous = Directory.GetCurrentDirectory();
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            try
            {
                // On Linux this is one file name in the working folder.
                File.WriteAllText(@"C:\src\Home.cs", string.Join("\r\n", Enumerable.Range(1, 12).Select(i => "code" + i)));
                // The file holds the lines code1 to code12, so a frame pointing at line N of
                // Home.cs should bring codeN into the excerpt.
                return new ExceptionToExceptionInfoConverter().Convert(new TracedException(trace));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(folder, true);
            }
        }

        static string SourceLines(ExceptionInfo info)
        {
            // Replacing the platform newline with a bar turns the excerpt into one readable string
            // on any OS.
            return info.SourceError.Replace(Environment.NewLine, "|");
        }

        [Fact]
        public void Convert_ShowsTwoLinesEitherSideOfTheFirstExistingFile()
        {
            var info = ConvertInFolderWithHomeCs(
                "   at A.B() in C:\\src\\Gone.cs:line 3\r\n   at A.C() in C:\\src\\Home.cs:line 10\r\n");

            Assert.Equal("MVCEHS.Tests.ReportTests+TracedException", info.ExceptionType);
            Assert.Equal("Boom", info.Message);
            Assert.Equal(@"C:\src\Home.cs", info.SourcePath);
            Assert.Equal(10, info.SourceLineNumber);
            Assert.Equal("Line 8:code8|Line 9:code9|<font color=red>Line 10:code10|</font>Line 11:code11|Line 12:code12|",
                SourceLines(info));
        }

        [Fact]
        public void Convert_ClampsAtTheFileStartAndSkipsMissingFiles()
        {
            Assert.Equal("<font color=red>Line 1:code1|</font>Line 2:code2|Line 3:code3|",
                SourceLines(ConvertInFolderWithHomeCs("   at A.C() in C:\\src\\Home.cs:line 1")));

            var missing = ConvertInFolderWithHomeCs("   at A.B() in C:\\src\\Gone.cs:line 3");
            // When no frame names an existing file, no excerpt is built and the line number keeps
            // its default of zero.
            Assert.Null(missing.SourceError);
            Assert.Equal(0, missing.SourceLineNumber);

            Assert.Throws<ArgumentNullException>(() => new ExceptionToExceptionInfoConverter().Convert(null));
        }

        [Fact]
        public void Create_FillsEveryPlaceholderAndEmptiesNullOnes()
        {
            // Only two fields are set, so the remaining placeholders must become empty rather than
            // stay in the body as braces.
            var body = new DefaultEmailBodyBuilder().Create(new ExceptionInfo { ExceptionType = "System.Exception", Message = "Boom" });

            Assert.Contains("Boom", body);
            Assert.Contains("System.Exception", body);
            Assert.DoesNotContain("{", body);
        }
    }
}
