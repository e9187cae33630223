// A stand-in for a storage node: serves SolriRen's XML wire protocol on the query and command
// ports of one address, one exchange per connection, from the state file it reads at start.
//   dotnet run --project stubs/StorageNode -- STATEFILE ADDRESS
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using RALLENIXPlatform.Action;
using RALLENIXPlatform.CommonDef;

namespace StorageNode
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("StorageNode STATEFILE ADDRESS");
                return;
            }
            NodeState state;
            using (FileStream file = File.OpenRead(args[0]))
                state = (NodeState)new XmlSerializer(typeof(NodeState)).Deserialize(file);
            IPAddress address = IPAddress.Parse(args[1]);
            TcpListener query = new TcpListener(address, CommonDef.QUERYPORT);
            TcpListener command = new TcpListener(address, CommonDef.COMMANDPORT);
            query.Start();
            command.Start();
            Console.WriteLine("listening on " + address);
            new Thread(() => Serve(state, command)).Start();
            Serve(state, query);
        }

        static void Serve(NodeState state, TcpListener listener)
        {
            while (true)
            {
                using (Socket socket = listener.AcceptSocket())
                {
                    try
                    {
                        Exchange(state, socket);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("exchange failed: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>Reads one request (header, then body) and sends the reply in one send.</summary>
        static void Exchange(NodeState state, Socket socket)
        {
            MemoryStream headerData = new MemoryStream(Receive(socket, CommonDef.MSGHEADERSIZE));
            RALLENIXHeader header = (RALLENIXHeader)RALLENIXXmlSerializer.RALLENIXHeaderSerializer.Deserialize(headerData);
            // The body is padded with zeros, so it is read up to the end of its root element only.
            PaddedXmlSerializer actionSerializer = new PaddedXmlSerializer(RALLENIXXmlSerializer.GetRelatedActionSerializer(header.ExtraType));
            RALLENIXAction action = (RALLENIXAction)actionSerializer.Deserialize(new MemoryStream(Receive(socket, header.DataSize)));
            OPResult result;
            lock (state)
                result = state.Answer(action);

            MemoryStream body = new MemoryStream();
            RALLENIXXmlSerializer.GetRelatedResultSerializer(header.ExtraType).Serialize(body, result);
            RALLENIXHeader reply = new RALLENIXHeader();
            reply.DataSize = (int)body.Length;
            reply.ExtraType = header.ExtraType;
            byte[] message = new byte[CommonDef.MSGHEADERSIZE + body.Length];
            RALLENIXXmlSerializer.RALLENIXHeaderSerializer.Serialize(new MemoryStream(message, 0, CommonDef.MSGHEADERSIZE), reply);
            Array.Copy(body.GetBuffer(), 0, message, CommonDef.MSGHEADERSIZE, body.Length);
            socket.Send(message);
        }

        static byte[] Receive(Socket socket, int size)
        {
            byte[] data = new byte[size];
            int total = 0;
            while (total < size)
            {
                int read = socket.Receive(data, total, size - total, SocketFlags.None);
                if (read == 0)
                    throw new IOException("connection closed after " + total + " of " + size + " bytes");
                total += read;
            }
            return data;
        }
    }
}
