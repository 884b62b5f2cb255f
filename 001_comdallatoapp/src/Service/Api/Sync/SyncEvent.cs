/*
 * Event signature for sync notifications that carries the sender and the SyncEventArgs.
 */
namespace com.dallato.app.Service.Api.Sync
{
    public delegate void SyncEventHandler(object sender, SyncEventArgs args);
}
