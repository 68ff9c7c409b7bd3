// Stand-in for the speaker's media manager (MediaManager): nothing else plays, so stopping is done.
using System.Threading.Tasks;

namespace MediaManager
{
    public interface IMediaManager
    {
        Task Stop();
    }

    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new Speaker();

        private class Speaker : IMediaManager
        {
            public Task Stop() => Task.CompletedTask;
        }
    }
}
