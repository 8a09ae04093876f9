using NetServerLib;

namespace DllMstrClientMan
{
    public partial class ControlSession
    {
        protected override void OnReceive(RecvPacket packet)
        {
        }
    }
}
