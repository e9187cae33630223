using System.Net.Sockets;
using System.Threading;

namespace SolriRen
{
    /// <summary>
    ///     用作发送和接受线程传参数数据
    /// </summary>
    public class MuliSocketObject
    {
        /// <summary>
        ///     文件传输Socket
        /// </summary>
        public Socket socket;

        /// <summary>
        ///     初始化参数对象
        /// </summary>
        public MuliSocketObject()
        {
        }

        /// <summary>
        ///     初始化参数对象
        /// </summary>
        /// <param name="resetEvent">同步信号</param>
        /// <param name="skt">文件传输Socket</param>
        public MuliSocketObject(ManualResetEvent resetEvent, Socket skt)
        {
            // Both fields are public and can be reassigned, and the parameterless constructor
            // leaves them null, so any thread reading them must handle null.
            allDone = resetEvent;
            // The socket is stored as given, so this object shares it with the caller.
            socket = skt;
        }

        /// <summary>
        ///     同步信号
        /// </summary>
        public ManualResetEvent allDone;
    }
}
