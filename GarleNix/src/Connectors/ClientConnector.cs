namespace GarleNix.Connectors
{
    /// <summary>
    /// The client-side connection manager that SyncModel holds; no member of it is called yet.
    /// </summary>
    class ClientConnector
    {
    }
}
