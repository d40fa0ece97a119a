/*
 * Entry point that runs one update pass: stop the application, install the staged files, then
 * start the application again.
 */
namespace UpdateSphereApp
{
    class Program
    {
        static void Main(string[] args)
        {
            UpdateWorldpayApp.UpdaterClass service = new UpdateWorldpayApp.UpdaterClass();            
            service.MakeUpdates();
        }
    }
}
