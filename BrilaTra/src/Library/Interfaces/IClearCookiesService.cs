/*
 * A single-method contract that lets shared code clear stored cookies.
 */
namespace BrilaTra.Library.Interfaces
{
    public interface IClearCookiesService
    {
        void Clear();
    }
}
