/*
 * Exception carrying only a message, with no extra data.
 */
namespace DALLALIN.RMS.WinService.Cores.Exceptions;

public class CheckLoginException : Exception
{
    public CheckLoginException(string msg) : base(msg)
    {
    }
}
