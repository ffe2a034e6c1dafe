namespace EvlaTec.Helpers
{
    /// <summary>
    /// Registered with DependencyService at start; the platform part asks for its permissions
    /// itself.
    /// </summary>
    public class PermissionManager
    {
    }
}
