using System;
using System.IO;
using System.Threading;
using CommonLib;
using DllMstrClientMan;
using Stubs;

namespace ExampleHost
{
    /// <summary>
    /// Loads the manager as the host does: joins it to the system manager, starts the service
    /// and runs until Ctrl+C.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            SystemManStub sysMan = new SystemManStub(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemMan.ini"));
            MstrClientMan man = MstrClientMan.GetInstance();
            man.GetInput(MAN_TYPE.MAN_SYSTEM).m_RequestHandler = sysMan;

            EventObj evtObj = new EventObj();
            evtObj.m_nCommand = EVENT_TYPE.EVT_START_SERVICE;
            man.OnEvent(evtObj);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();

            man.StopService();
        }
    }
}
