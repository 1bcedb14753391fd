/*
 * Declares the host operations for reading the login name and for unloading and reloading Cap
 * menugroups.
 */
namespace elberel.ini
{
    public interface ICadHost
    {
        string GetLoginName();
        void UnloadCapMenugroups();
        void ReloadCapMenugroup();
    }
}
