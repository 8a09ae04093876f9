/*
 * Input link from the master-client manager to the system manager. It is tagged sys-master with
 * the system manager as its destination, and it forwards each response and event to its BaseMan.
 */
using CommonLib;
using CommonLib.IManager;

namespace DllMstrClientMan
{
    public class ISystemInput : IManInput
    {
        public ISystemInput(BaseMan baseMan)
        {
            m_nManType      = MAN_TYPE.MAN_SYS_MSTR;
            m_nDestManType  = MAN_TYPE.MAN_SYSTEM;
       
            m_BaseMan       = baseMan;
        }
        public override int OnResponse(RequestObj ResObj)
        {
            return m_BaseMan.OnResponse(ResObj);
        }
        public override int OnEvent(EventObj EvtObj)
        {
            return m_BaseMan.OnEvent(EvtObj);
        }
    }
}
