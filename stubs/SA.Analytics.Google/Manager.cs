// Stand-in for the analytics plugin's SA.Analytics.Google.Manager: tracking starts and sends
// nothing, as analytics send nothing here. Own code, written from the game's calls.
namespace SA.Analytics.Google
{
    public static class Manager
    {
        public static void StartTracking()
        {
        }
    }
}
