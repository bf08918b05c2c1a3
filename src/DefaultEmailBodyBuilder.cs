/*
 * Builds the error email body from the resource template by replacing each brace placeholder with
 * a field of the given ExceptionInfo or with a resource text; the error attribute passes the
 * result to the sender.
 */
using System;
using MVCEHS.Properties;

namespace MVCEHS
{
    public class DefaultEmailBodyBuilder : IEmailBodyBuilder
    {
        public string Create(ExceptionInfo info)
        {
            string result = Resources.Default_Email_Body;
            result = result.Replace("{message}", info.Message);
            result = result.Replace("{stackTrace}", info.StackTrace);
            result = result.Replace("{sourceError}", info.SourceError);
            result = result.Replace("{path}", info.SourcePath);
            // SourceLineNumber is 0 when the converter found no matching source line, so the body
            // then shows 0.
            result = result.Replace("{lineNumber}", info.SourceLineNumber.ToString());
            result = result.Replace("{type}", info.ExceptionType);
            result = result.Replace("{description}", Resources.Description_Text);
            result = result.Replace("{link}", Resources.Email_Body_Link);

            return result;
        }
    }

}
