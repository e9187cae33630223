using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using RALLENIXPlatform.Action;
using RALLENIXPlatform.CommonDef;

namespace SolriRen.Tests
{
    /// <summary>Stand-in storage nodes, each a process on its own loopback address, ended on Dispose.</summary>
    public class Nodes : IDisposable
    {
        private readonly List<Process> processes = new List<Process>();

        /// <summary>Starts a node whose state file holds the given parts, and waits until it listens.</summary>
        public void Start(string address, params string[] state)
        {
            string file = Path.Combine(Path.GetTempPath(), "solriren-node-" + address + ".xml");
            File.WriteAllText(file, "<NodeState>" + string.Concat(state) + "</NodeState>");
            Process process = Tool.Start("StorageNode.dll", file, address);
            processes.Add(process);
            if (process.StandardOutput.ReadLine() != "listening on " + address)
                throw new InvalidOperationException("the node on " + address + " did not start");
        }

        public void Dispose()
        {
            foreach (Process process in processes)
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        /// <summary>A node on one port of address that answers a request with a header promising a longer body
        /// than it sends, then closes its side.</summary>
        public static void StartClosingMidReply(string address, int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(address), port);
            listener.Start();
            Task.Run(() =>
            {
                using (Socket socket = listener.AcceptSocket())
                {
                    RALLENIXHeader header = new RALLENIXHeader();
                    header.DataSize = 100;
                    byte[] reply = new byte[CommonDef.MSGHEADERSIZE + 10];
                    RALLENIXXmlSerializer.RALLENIXHeaderSerializer.Serialize(new MemoryStream(reply, 0, CommonDef.MSGHEADERSIZE), header);
                    socket.Send(reply);
                    socket.Shutdown(SocketShutdown.Send);
                    while (socket.Receive(new byte[CommonDef.MSGHEADERSIZE]) > 0) { }
                }
                listener.Stop();
            });
        }

        public static string Pool(string id, string mode, string state)
        {
            return "<Pool><Identifier>" + id + "</Identifier><Mode>" + mode + "</Mode><State>" + state + "</State></Pool>";
        }

        public static string Volume(string id, string mode, string state, string interState)
        {
            return "<Volume><PoolId>pool1</PoolId><InterState>" + interState + "</InterState><Basis><Identifier>" + id
                + "</Identifier><Mode>" + mode + "</Mode><State>" + state + "</State></Basis></Volume>";
        }

        public static string LunMirror(string src, string buffer, string mirror, string type, string state, int percent)
        {
            return "<LunMirror><Mirror><SrcVolumeId>" + src + "</SrcVolumeId><BufferVolumeId>" + buffer + "</BufferVolumeId><MirrorVolumeId>" + mirror
                + "</MirrorVolumeId><Type>" + type + "</Type></Mirror><Stage><State>" + state + "</State><InitPercent>" + percent + "</InitPercent></Stage></LunMirror>";
        }

        /// <summary>An HA stage with one side, haPriVolume or haSubVolume, on volume id, in the given HA_STATE members.</summary>
        public static string HAStage(string side, string id, string haState)
        {
            return "<HAStage><" + side + "><Volume><Id>" + id + "</Id></Volume><haState>" + haState + "</haState></" + side + "></HAStage>";
        }
    }
}
