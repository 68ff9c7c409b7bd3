using System.Threading.Tasks;
using BrilaTra.Library.Supports;

namespace BrilaTra.Library.Interfaces
{
    /// <summary>
    /// iOS only: Sign in with Apple; null when the reader cancels.
    /// </summary>
    public interface IAppleSignInService
    {
        bool IsAvailable { get; }

        Task<AppleAccount> SignInAsync();
    }
}
