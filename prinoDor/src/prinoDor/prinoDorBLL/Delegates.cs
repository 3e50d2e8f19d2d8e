/*
 * Delegate types of the business layer's events (and of the module views' events).
 */
namespace prinoDor.prinoDorBLL
{
    public delegate void UrFoozWebPostCompletedHandler(string result);
    public delegate void OnUpdateEventHandler(string uuid, string clientSoftId, string sessionId, string clientUrl, string fileName, string fileSize, string clientVer);
    public delegate void WhatsNewCompleted(string path);
    public delegate void OnAdsBannerEventHander(int count);
    public delegate void OnMp3PlayerEventHandler(string fullPath);
    public delegate void OnAblumnsEventHandler(string fullPath);
    public delegate void OnurAppZoneEventHandler(string fullPath);
}
