/*
 * Contract for turning an ExceptionInfo into the email body text.
 */
namespace MVCEHS
{
    public interface IEmailBodyBuilder
    {
        string Create(ExceptionInfo info);
    }

}
