/*
 * Closes the app by calling FinishAffinity on the activity behind MainActivity.Context, which
 * finishes it and the activities below it in the same task.
 */
using Android.App;
using BrilaTra.Library.Interfaces;

namespace BrilaTra.Droid.Services
{
    public class ApplicationService : IApplicationService
    {
        public void CloseApplication()
        {
            ((Activity)MainActivity.Context).FinishAffinity();
        }
    }
}
