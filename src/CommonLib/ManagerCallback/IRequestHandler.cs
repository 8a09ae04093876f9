using CommonLib.IManager;

namespace CommonLib.ManagerCallback
{
    /// <summary>
    /// A manager that answers requests. It fills the request and sets m_bSyncResponse, or returns
    /// non-zero, to answer at once; otherwise it answers later through the input's OnResponse.
    /// </summary>
    public interface IRequestHandler
    {
        int OnRequest(RequestObj ReqObj, IManInput Input);
    }
}
