/*
 * A single-method contract that lets shared code close the application.
 */
namespace BrilaTra.Library.Interfaces
{
    public interface IApplicationService
    {
        void CloseApplication();
    }
}
