/*
 * Turns an exception into an ExceptionInfo for error emails. Convert copies the type, message and
 * stack trace, then scans the stack trace for the first frame whose file path exists on disk. It
 * reads the line number from that frame and, when the file can be read, cuts an excerpt of up to
 * five lines around that line, with the failing line wrapped in a red font tag.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using MVCEHS.Properties;

namespace MVCEHS
{
    public class ExceptionToExceptionInfoConverter
    {
        public ExceptionInfo Convert(Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");

            ExceptionInfo info = new ExceptionInfo()
            {
                ExceptionType = ex.GetType().ToString(),
                Message = ex.Message,
                StackTrace = ex.StackTrace
            };

            string path;
            // When no frame matches, path and codeLine are empty strings, the line number becomes
            // 0 and TryGetCode fails on the empty path, leaving SourceError null.
            string codeLine = GetCodePathLine(ex.StackTrace, out path);
            info.SourcePath = path;
            info.SourceLineNumber = GetLineNumber(codeLine);

            string code;
            if (TryGetCode(info.SourcePath, out code))
            {
                info.SourceError = GetSourceError(code, info.SourceLineNumber);
            }
            return info;
        }

        private static bool TryGetCode(string path, out string code)
        {
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    StreamReader sr = new StreamReader(fs);
                    code = sr.ReadToEnd();
                    return true;
                }
            }
            catch (Exception ex)
            {
                code = ex.Message;
                return false;
            }

        }

        private static String GetSourceError(String code, Int32 lineNumber)
        {
            lineNumber--;
            // The split only breaks on "\r\n", so a file with bare "\n" endings counts as one
            // line.
            String[] codeLines = code.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            int startLine = Math.Max(lineNumber - 2, 0);
            int endLine = Math.Min(lineNumber + 2, codeLines.Length - 1);

            string lineText = Resources.Line_Text;

            StringBuilder sb = new StringBuilder();
            for (int i = startLine; i <= endLine; i++)
            {
                if (i == lineNumber)
                {
                    sb.Append("<font color=red>");
                }

                sb.AppendLine(String.Format("{0} {1}:{2}", lineText, i + 1, codeLines[i]));

                if (i == lineNumber)
                {
                    sb.Append("</font>");
                }
            }

            return sb.ToString();
        }

        private static Int32 GetLineNumber(String codeLine)
        {
            int colonIndex = codeLine.LastIndexOf(":");
            if (colonIndex < 0) return 0;
            var lineNumber = String.Empty;

            foreach (char character in codeLine.Substring(colonIndex))
            {
                if (Char.IsNumber(character)) lineNumber += character;
            }

            Int32 result;
            Int32.TryParse(lineNumber, out result);

            return result;
        }

        private static String GetCodePathLine(String stack, out String path)
        {
            //This is an easy-to-approximate filepath regex: 
            //  C:\Myfile.cs
            //  \\AShare\File.cs
            var regEx = new Regex(@"^([a-zA-Z]\:|\\\\[^\/\\:*?'<>|]+\\[^\/\\:*?'<>|]+)(\\[^\/\\:*?'<>|]+)+(\.[^\/\\:*?'<>|]+)$");

            var lines = stack.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            String result = String.Empty;
            path = String.Empty;
            foreach (String line in lines)
            {
                Int32 startIndex = line.IndexOf(":") - 1;
                if (startIndex > 0)
                {
                    Int32 endIndex = line.LastIndexOf(":");
                    if (endIndex > 0 && startIndex < endIndex)
                    {
                        path = line.Substring(startIndex, endIndex - startIndex);
                        // The regex and the File.Exists check skip frames whose text between the
                        // colons is not an existing file path.
                        if (regEx.IsMatch(path) && File.Exists(path))
                        {
                            result = line;
                            break;
                        }
                    }
                }
            }
            return result;
        }

    }
}
