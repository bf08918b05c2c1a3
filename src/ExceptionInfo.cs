/*
 * Carries the exception details that the converter extracts and the email body builder inserts
 * into the template.
 */
using System;

namespace MVCEHS
{
    public class ExceptionInfo
    {
        public string ExceptionType { get; set; }
        public string Message { get; set; }
        public string SourcePath { get; set; }
        public Int32 SourceLineNumber { get; set; }
        public String SourceError { get; set; }
        public string StackTrace { get; set; }
    }
}
