/*
 * Static helpers for a test tool that query or command storage nodes over TCP and report pool,
 * volume, mirror and HA states on the console. IssueQueryCommand (query port, asynchronous connect
 * with a bounded wait) and SendCommand (command port, blocking connect) run the same exchange: an
 * XML header of fixed size and an XML body go out, and a reply framed the same way comes back and
 * is deserialized into an OPResult. The Get* methods each build a RALLENIXAction, send it through
 * IssueQueryCommand, print a label and return the enum value as an int. ActiveVolume sends the
 * online command and then reads the mode back through GetVolumeActiveState, and GetDPHAstate polls
 * node lists on both sides and formats the two replies with DisplayDPHAState. No state is shared
 * between calls: each exchange opens and closes its own socket.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Xml.Serialization;
using System.Threading;
using System.Diagnostics;
using RALLENIXPlatform.Action;
using RALLENIXPlatform.CommonDef;
using RALLENIXPlatform.Generic;
using System.Collections.Generic;

namespace SolriRen
{
    /// <summary>
    /// Stateless holder of static methods; every method takes the target node address per call.
    /// </summary>
    class TestToolSendCommand
    {
        /// <summary>
        /// Sends one request to CommonDef.QUERYPORT and reads one reply. Returns true only when the
        /// whole reply has arrived and been deserialized into result. Every failure, whether a
        /// connect failure, a closed connection or an exception, gives false and leaves result
        /// untouched. The timeout argument is in seconds and only sets the send timeout.
        /// </summary>
        public static bool IssueQueryCommand(string ipAddr, RALLENIXAction request, ref OPResult result, int timeout = 15)
        {
            // The socket is created before the try so that the finally block can close it on every
            // exit path, early returns included.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // The timeout is converted from seconds to milliseconds, so the default of 15
                // gives 15000.
                socket.SendTimeout = timeout * 1000;

                // IPAddress.Parse throws FormatException on a malformed address; the catch below
                // turns that into false.
                IPAddress ip = IPAddress.Parse(ipAddr);
                ManualResetEvent allDone = new ManualResetEvent(false);
                // The callback finds the event and the socket through this object, which it
                // receives as AsyncState.
                MuliSocketObject muliObj = new MuliSocketObject(allDone, socket);

                // BeginConnect returns at once; IssueQueryCommandSocketCallback runs when the
                // attempt completes, whether it succeeds or fails.
                socket.BeginConnect(ip, CommonDef.QUERYPORT, IssueQueryCommandSocketCallback, muliObj);

                // The wait lasts until the callback signals or 10 seconds pass, and the timeout
                // parameter does not change this bound. The wait's return value is ignored, so
                // whether to go on is decided only by socket.Connected.
                allDone.WaitOne(10000);

                //如果连接不成功直接返回  
                if (socket.Connected == false)
                    return false;

                // This buffer holds the header both when sending and when receiving, so a header
                // is always exactly MSGHEADERSIZE bytes on the wire.
                byte[] hdata = new byte[CommonDef.MSGHEADERSIZE];
                MemoryStream stream = new MemoryStream();
                // The serializer is chosen by the request's ParaType, and the same ParaType
                // travels in the header so the peer can pick the matching type.
                XmlSerializer xs = RALLENIXXmlSerializer.GetRelatedActionSerializer(request.ParaType);
                xs.Serialize(stream, request);
                byte[] cmdData = stream.GetBuffer();
                stream.Close();

                // The header carries the body length (DataSize) and the payload type (ExtraType).
                // The body is sent right after it.
                RALLENIXHeader sendHeader = new RALLENIXHeader();
                sendHeader.DataSize = cmdData.Length;
                sendHeader.ExtraType = request.ParaType;

                hdata.Initialize();
                // The stream wraps hdata itself, so serializing the header writes straight into
                // the send buffer. A MemoryStream over a fixed array cannot grow, so a header
                // whose XML is longer than MSGHEADERSIZE throws, and the call returns false.
                stream = new MemoryStream(hdata);
                RALLENIXXmlSerializer.RALLENIXHeaderSerializer.Serialize(stream, sendHeader);
                stream.Flush();
                socket.Send(hdata, CommonDef.MSGHEADERSIZE, SocketFlags.None);

                // Only DataSize bytes of cmdData are sent, which keeps the body length equal to
                // what the header announced.
                socket.Send(cmdData, sendHeader.DataSize, SocketFlags.None);

                //获取result应答
                hdata.Initialize();
                // The header stream still wraps hdata, so rewinding it lets the received header
                // bytes be deserialized from offset 0 without making a new stream.
                stream.Seek(0, SeekOrigin.Begin);
                int resultsize = 0;
                while (resultsize < CommonDef.MSGHEADERSIZE)
                {
                    // Each read asks only for the bytes still missing at the current offset, so
                    // the header is filled exactly and no body bytes are taken. A return of 0
                    // means the peer closed the connection.
                    int remSize = socket.Receive(hdata, resultsize, CommonDef.MSGHEADERSIZE - resultsize, SocketFlags.None);
                    if (remSize == 0) return false;
                    resultsize += remSize;
                }
                // sendHeader is reused for the reply header, so from here on DataSize and
                // ExtraType describe the reply, not the request.
                sendHeader = (RALLENIXHeader)RALLENIXXmlSerializer.RALLENIXHeaderSerializer.Deserialize(stream);
                stream.Close();
                // The body buffer is sized from the reply's DataSize. If DataSize is 0, the loop
                // below is skipped and deserializing the empty stream throws, which also ends in
                // false.
                byte[] resultdata = new byte[sendHeader.DataSize];
                stream = new MemoryStream(resultdata);
                int totalSize = 0;
                // Receive may return fewer bytes than asked, so the body is read in a loop until
                // DataSize bytes have arrived, each call writing at the current offset. For
                // example, with DataSize 5000 and reads of 4096 and 904, the loop stops after two
                // passes. A connection closed before that ends the call with false.
                while (totalSize < sendHeader.DataSize)
                {
                    int remSize = socket.Receive(resultdata, totalSize, sendHeader.DataSize - totalSize, SocketFlags.None);
                    if (remSize == 0) return false;
                    totalSize += remSize;
                }
                // The result serializer is picked from the reply's ExtraType, not from the
                // request's ParaType.
                xs = RALLENIXXmlSerializer.GetRelatedResultSerializer(sendHeader.ExtraType);
                // result is assigned only here, so on any false return the caller's variable keeps
                // whatever it held before the call.
                result = (OPResult)xs.Deserialize(stream);
                stream.Close();
                return true;
            }
            catch (Exception)
            {
                // Every exception is folded into false with no message, so callers cannot tell a
                // bad address from a timeout or a parse error.
                return false;
            }
            finally //function close 都要执行 
            {
                // The socket is closed on all paths: success, early false returns and exceptions.
                if (socket != null)
                    socket.Close();
            }
        }
       /// <summary>
       /// Connect completion for IssueQueryCommand. It releases the waiting caller through allDone
       /// and then completes the connect with EndConnect. A failed connect is only traced, and the
       /// caller sees it as socket.Connected being false.
       /// </summary>
       static  void IssueQueryCommandSocketCallback(IAsyncResult result)
        {
            MuliSocketObject muliSocketObject = (MuliSocketObject)result.AsyncState;
            //设置信号为终止
            muliSocketObject.allDone.Set();
            try
            {
                muliSocketObject.socket.EndConnect(result);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("IssueQueryCommandSocketCallback Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Blocking counterpart of IssueQueryCommand for state-changing commands on
        /// CommonDef.COMMANDPORT, with a fixed 30-second send timeout and the same header-then-body
        /// framing in both directions. Connect throws when the node refuses or cannot be reached,
        /// so those failures return false through the catch.
        /// </summary>
        public static bool SendCommand(string ipAddr, RALLENIXAction request, ref OPResult result)
        {
            Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                clientSocket.SendTimeout = 30000;
                IPAddress ip = IPAddress.Parse(ipAddr);
                // A refused or failed connection throws here rather than leaving Connected false.
                clientSocket.Connect(ip, CommonDef.COMMANDPORT);
                //如果连接不成功直接返回
                if (clientSocket.Connected == false) return false;

                RALLENIXHeader sendHeader = new RALLENIXHeader();
                byte[] data = new byte[CommonDef.MSGHEADERSIZE];
                MemoryStream stream = new MemoryStream();
                XmlSerializer xs = RALLENIXXmlSerializer.GetRelatedActionSerializer(request.ParaType);
                xs.Serialize(stream, request);
                byte[] cmdData = stream.GetBuffer();
                stream.Close();

                sendHeader.DataSize = cmdData.Length;
                sendHeader.ExtraType = request.ParaType;

                data.Initialize();
                // As in IssueQueryCommand, the header stream wraps the fixed buffer, so the header
                // XML must fit in MSGHEADERSIZE bytes.
                stream = new MemoryStream(data);
                RALLENIXXmlSerializer.RALLENIXHeaderSerializer.Serialize(stream, sendHeader);
                stream.Flush();
                clientSocket.Send(data, CommonDef.MSGHEADERSIZE, SocketFlags.None);
            
                clientSocket.Send(cmdData, sendHeader.DataSize, SocketFlags.None);

                //获取result应答
                data.Initialize();
                // Rewinding the stream over data lets the received reply header be deserialized
                // from the start of the same buffer.
                stream.Seek(0, SeekOrigin.Begin);
                int resultsize = 0;
                while (resultsize < CommonDef.MSGHEADERSIZE)
                {
                    int remSize = clientSocket.Receive(data, resultsize, CommonDef.MSGHEADERSIZE - resultsize, SocketFlags.None);
                    if (remSize == 0) return false;
                    resultsize += remSize;
                }
                // From here sendHeader describes the reply; its DataSize sizes the body buffer and
                // its ExtraType selects the result serializer.
                sendHeader = (RALLENIXHeader)RALLENIXXmlSerializer.RALLENIXHeaderSerializer.Deserialize(stream);
                stream.Close();
                byte[] resultdata = new byte[sendHeader.DataSize];
                stream = new MemoryStream(resultdata);
                int totalSize = 0;
                // Same partial-read loop as in IssueQueryCommand: each Receive appends at
                // totalSize until DataSize bytes are in, and 0 returns false.
                while (totalSize < sendHeader.DataSize)
                {
                    int remSize = clientSocket.Receive(resultdata, totalSize, sendHeader.DataSize - totalSize, SocketFlags.None);
                    if (remSize == 0) return false;
                    totalSize += remSize;
                }
                xs = RALLENIXXmlSerializer.GetRelatedResultSerializer(sendHeader.ExtraType);
                // result is set only on this success path.
                result = (OPResult)xs.Deserialize(stream);
                stream.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (clientSocket != null)
                    clientSocket.Close();
            }
        }
        /// <summary>
        /// Queries one volume and returns its StorageMode as an int. When the query fails or
        /// returns no items, a placeholder with MODE_UNKNOWN is used. With displaymsg false nothing
        /// is printed, which lets callers use the value silently.
        /// </summary>
        public static int GetVolumeActiveState(string ip,string poolId,string volId,bool displaymsg = true)
        {
            StorageBasis volInfo = null;
            OPResult opResult = null;
            List<Object> paraList = new List<object>();
            paraList.Add(poolId);
            paraList.Add(volId);
            // The parameter order is poolId then volId, and the query goes to the query port with
            // the default 15-second send timeout.
            RALLENIXAction request = new RALLENIXAction(CommonDef.OSNAPPID, RALLENIXCommond.CMD_ADM_GET_VOLUME_INFO, ObjectType.POOLRES, paraList);
            bool res = TestToolSendCommand.IssueQueryCommand(ip, request, ref opResult);
            // Success needs all three checks: the call succeeded, a result came back and it holds
            // at least one item. Only item 0 is used, cast to StorageBasis.
            if (res && opResult != null && opResult.ItemList.Count > 0)
            {
                volInfo = (StorageBasis)opResult.ItemList[0]; 
            }
            else
            {
                // With this placeholder, an unreachable node and a node reporting MODE_UNKNOWN
                // both produce the same return value.
                volInfo = new StorageBasis();
                volInfo.Identifier = string.Empty;
                volInfo.UsedSpace = volInfo.TotalSpace = 0;
                volInfo.Mode = StorageMode.MODE_UNKNOWN;
                volInfo.State = StorageState.STATE_UNKNOWN;
            }
            {
                if (volInfo == null)
                {
                    if (displaymsg)
                        Console.WriteLine("未知"); 
                    return (int)StorageMode.MODE_UNKNOWN;
                }
                else
                {
                    // With displaymsg false the value is returned before any label is chosen.
                    if (!displaymsg)
                        return (int)volInfo.Mode;
                    // Values outside the listed cases print the same label as MODE_UNKNOWN, but
                    // the raw int is still returned.
                    switch (volInfo.Mode)
                    {
                        case StorageMode.MODE_UNKNOWN: Console.WriteLine("未知"); break;
                        case StorageMode.MODE_STANDBY: Console.WriteLine("待命"); break;
                        case StorageMode.MODE_RUNNING: Console.WriteLine("运行中"); break;
                        case StorageMode.MODE_OFFLINE: Console.WriteLine("离线"); break;
                        case StorageMode.MODE_NOTSURE: Console.WriteLine("NOTSURE"); break;
                        default: Console.WriteLine("未知"); break;
                    }
                    return (int)volInfo.Mode;
                }
            }
        }
        /// <summary>
        /// Returns the volume's internal NDState as an int and prints its label when displaymsg is
        /// true. The reply may list several volumes, and the one whose Id equals volId is picked.
        /// </summary>
        public static int GetVolumeInterState(string ip, string poolId, string volId, bool displaymsg = true)
        {
            // The value starts as U_UNKNOWN and stays there when the query fails, returns no items
            // or lists no volume with a matching Id.
            NDState needRetState = NDState.U_UNKNOWN;
            OPResult opResult = null;
            List<Object> paraList = new List<object>();
            paraList.Add(poolId);
            paraList.Add(volId);
            // This uses CMD_ADM_GET_POOL_VOLUME_INFO, unlike the CMD_ADM_GET_VOLUME_INFO used by
            // GetVolumeActiveState and GetVolumeState, which is why the items are searched instead
            // of taken from index 0.
            RALLENIXAction request = new RALLENIXAction(CommonDef.OSNAPPID, RALLENIXCommond.CMD_ADM_GET_POOL_VOLUME_INFO, ObjectType.POOLRES, paraList);
            bool res = TestToolSendCommand.IssueQueryCommand(ip, request, ref opResult);
            if (res && opResult != null && opResult.ItemList.Count > 0)
            {
                // Each reply item is converted through RALLENIXVolumeEx.Converter before matching.
                // The comparison is an ordinal, case-sensitive Equals on Id, and the first match
                // wins.
                List<RALLENIXVolumeEx> volInfo = opResult.ItemList.ConvertAll(RALLENIXVolumeEx.Converter);
                foreach (RALLENIXVolumeEx vol in volInfo)
                {
                    if (vol.Id.Equals(volId))
                    {
                         needRetState = vol.InterState; 
                         break;
                    }
                }
            }
            // For example, a matching volume in U_READY returns (int)U_READY silently here, or
            // prints the online label first when displaymsg is true.
            if (!displaymsg)
                return (int)needRetState;
            switch (needRetState)
            {
                case NDState.U_READY: Console.WriteLine("在线"); break;
                case NDState.U_NOT_READY: Console.WriteLine("未就绪"); break;
                case NDState.U_OFFLINE: Console.WriteLine("离线"); break;
                case NDState.U_UNKNOWN: Console.WriteLine("未知"); break;
                default: Console.WriteLine("未知"); break;
            }
            return (int)needRetState;
        }
        /// <summary>
        /// Returns the volume's StorageState as an int and prints its label. A malformed ip or a
        /// volId without the "rallenix_" prefix prints an error and returns 0, so 0 here is not tied
        /// to any state value.
        /// </summary>
        public static int GetVolumeState(string ip, string poolId, string volId)
        {
            // The address is checked up front, because IssueQueryCommand would otherwise just
            // return false and the placeholder path would hide the bad input.
            if (!IPAddress.TryParse(ip, out _))
            {
                Console.WriteLine("GetVolumeState_error:ip " + ip + "地址格式不对");
                return 0;
            }

            // The prefix check is case-sensitive, and volId must not be null, since StartsWith is
            // called on it directly.
            if (!volId.StartsWith("rallenix_"))
            {
                Console.WriteLine("GetVolumeState_error:volid " + volId + " 卷id格式不对");
                return 0;
            }
            StorageBasis volInfo = null;
            OPResult opResult = null;
            List<Object> paraList = new List<object>();
            paraList.Add(poolId);
            paraList.Add(volId);
            // Same request as GetVolumeActiveState; only the field read from the reply differs
            // (State instead of Mode).
            RALLENIXAction request = new RALLENIXAction(CommonDef.OSNAPPID, RALLENIXCommond.CMD_ADM_GET_VOLUME_INFO, ObjectType.POOLRES, paraList);
            bool res = TestToolSendCommand.IssueQueryCommand(ip, request, ref opResult);
            if (res && opResult != null && opResult.ItemList.Count > 0)
            {
                volInfo = (StorageBasis)opResult.ItemList[0]; 
            }
            else
            {
                volInfo = new StorageBasis();
                volInfo.Identifier = string.Empty;
                volInfo.UsedSpace = volInfo.TotalSpace = 0;
                volInfo.Mode = StorageMode.MODE_UNKNOWN;
                volInfo.State = StorageState.STATE_UNKNOWN;
            }
            {
                if (volInfo == null)
                {
                    Console.WriteLine("未知");
                    return (int)StorageState.STATE_UNKNOWN;  
                }
                else
                {
                    // STATE_DEGRADED prints the same label as STATE_UNKNOWN, so only the returned
                    // int tells them apart.
                    switch (volInfo.State)
                    {
                        case StorageState.STATE_UNKNOWN_DISK: Console.WriteLine("磁盘丢失"); break;
                        case StorageState.STATE_NOTREADY: Console.WriteLine("未就绪"); break;
                        case StorageState.STATE_OFFLINE: Console.WriteLine("离线"); break;
                        case StorageState.STATE_HEALTHY: Console.WriteLine("在线"); break;
                        case StorageState.STATE_DEGRADED: Console.WriteLine("未知"); break;
                        case StorageState.STATE_UNKNOWN: Console.WriteLine("未知"); break;
                        default: Console.WriteLine("未知"); break;
                    }
                    return (int)volInfo.State;
                }
            }
        }
        /// <summary>
        /// Pool counterpart of GetVolumeActiveState: returns StorageMode as an int and prints only
        /// when displaymsg is true.
        /// </summary>
        public static int GetPoolActiveState(string ip, string poolId, bool displaymsg = true)
        {
            StorageBasis poolInfo = null;
            OPResult opResult = null;
            List<Object> paraList = new List<object>();
            paraList.Add(poolId);
            // The pool query carries only poolId. The first item of the reply is read as a
            // StorageBasis, as with volumes.
            RALLENIXAction request = new RALLENIXAction(CommonDef.OSNAPPID, RALLENIXCommond.CMD_ADM_GET_POOL_INFO, ObjectType.POOLRES, paraList);
            bool res = TestToolSendCommand.IssueQueryCommand(ip, request, ref opResult);
            if (res && opResult != null && opResult.ItemList.Count > 0)
            {
                poolInfo = (StorageBasis)opResult.ItemList[0]; 
            }
            else
            {
                poolInfo = new StorageBasis();
                poolInfo.Identifier = string.Empty;
                poolInfo.UsedSpace = poolInfo.TotalSpace = 0;
                poolInfo.Mode = StorageMode.MODE_UNKNOWN;
                poolInfo.State = StorageState.STATE_UNKNOWN;
            }
            {
                if (poolInfo == null)
                {
                    if (displaymsg)
                        Console.WriteLine("未知"); 
                    return (int)StorageMode.MODE_UNKNOWN;
                }
                else
                {
                    if (!displaymsg)
                         return (int)poolInfo.Mode;
                    switch (poolInfo.Mode)
                    {
                        case StorageMode.MODE_UNKNOWN: Console.WriteLine("未知"); break;
                        case StorageMode.MODE_STANDBY: Console.WriteLine("待命"); break;
                        case StorageMode.MODE_RUNNING: Console.WriteLine("运行中"); break;
                        case StorageMode.MODE_OFFLINE: Console.WriteLine("离线"); break;
                        case StorageMode.MODE_NOTSURE: Console.WriteLine("NOTSURE"); break;
                        default: Console.WriteLine("未知"); break;
                    }
                    return (int)poolInfo.Mode;
                }
            }
        }
        /// <summary>
        /// Returns the pool's StorageState as an int and always prints its label. A malformed ip
        /// prints an error and returns 0, and poolId has no format check.
        /// </summary>
        public static int GetPoolState(string ip, string poolId)
        {
            if (!IPAddress.TryParse(ip, out _))
            {
                Console.WriteLine("GetVolumeState_error:ip " + ip + "地址格式不对");
                return 0;
            }

            StorageBasis poolInfo = null;
            OPResult opResult = null;
            List<Object> paraList = new List<object>();
            paraList.Add(poolId);
            // A failed query falls through to the STATE_UNKNOWN placeholder below, so the printed
            // result is the unknown label.
            RALLENIXAction request = new RALLENIXAction(CommonDef.OSNAPPID, RALLENIXCommond.CMD_ADM_GET_POOL_INFO, ObjectType.POOLRES, paraList);
            bool res = TestToolSendCommand.IssueQueryCommand(ip, request, ref opResult);
            if (res && opResult != null && opResult.ItemList.Count > 0)
            {
                poolInfo = (StorageBasis)opResult.ItemList[0];
            }
            else
            {
                poolInfo = new StorageBasis();
                poolInfo.Identifier = string.Empty;
                poolInfo.UsedSpace = poolInfo.TotalSpace = 0;
                poolInfo.Mode = StorageMode.MODE_UNKNOWN;
                poolInfo.State = StorageState.STATE_UNKNOWN;
            }
            {
                if (poolInfo == null)
                {
                    Console.WriteLine("未知");
                    return (int)StorageState.STATE_UNKNOWN;
                }
                else
                {
                    // The label mapping is the same as in GetVolumeState; STATE_DEGRADED again
                    // shares the unknown label.
                    switch (poolInfo.State)
                    {
                        case StorageState.STATE_UNKNOWN_DISK: Console.WriteLine("磁盘丢失"); break;
                        case StorageState.STATE_NOTREADY: Console.WriteLine("未就绪"); break;
                        case StorageState.STATE_OFFLINE: Console.WriteLine("离线"); break;
                        case StorageState.STATE_HEALTHY: Console.WriteLine("在线"); break;
                        case StorageState.STATE_DEGRADED: Console.WriteLine("未知"); break;
                        case StorageState.STATE_UNKNOWN: Console.WriteLine("未知"); break;
                        default: Console.WriteLine("未知"); break;
                    }
                    return (int)poolInfo.State;
                }
            }
        }
        /// <summary>
        /// Brings a volume online through the command port, then confirms it by reading the mode
        /// back. Returns 0 when the mode is MODE_RUNNING and 1 otherwise; input format errors also
        /// return 1.
        /// </summary>
        public static int ActiveVolume(string ip, string poolId, string volId)
        {
            if (!IPAddress.TryParse(ip, out _))
            {
                Console.WriteLine("ActiveVolume_error:ip " + ip + "地址格式不对");
                return 1;
            }

            if (!volId.StartsWith("rallenix_"))
            {
                Console.WriteLine("ActiveVolume_error:volid " + volId + " 卷id格式不对");
                return 1;
            }
            // Only poolId and volId come from the caller; the name, size, marker, profile and
            // state passed here are fixed values.
            RALLENIXVolume vol = new RALLENIXVolume(poolId, "test", volId, 1024, VolumeMarker.LUN_AUTO, VolumeProfile.THIN, default(StorageState));
            OPResult opResult = null;
            List<Object> paraList = new List<object>();
            paraList.Add(vol);
            // Unlike the queries, this action uses ObjectType.DISK and goes through SendCommand to
            // the command port.
            RALLENIXAction request = new RALLENIXAction(CommonDef.OSNAPPID, RALLENIXCommond.CMD_ADM_ONLINE_VOLUME, ObjectType.DISK, paraList);
            bool result = TestToolSendCommand.SendCommand(ip, request, ref opResult);
            if (result && opResult!=null)
            {
                // OP_LUN_EXIST is accepted like OP_SUCCESS, so the call goes on to the mode check
                // either way.
                if (opResult.Status == OPStatus.OP_LUN_EXIST|| opResult.Status == OPStatus.OP_SUCCESS)
                {
                    // displaymsg is false, so the follow-up query prints nothing and only the mode
                    // is compared.
                    int retCode = GetVolumeActiveState(ip, poolId, volId, false);
                    if (retCode == (int)StorageMode.MODE_RUNNING)
                    {
                        Console.WriteLine("Active success");
                        return 0;
                    }
                    else
                    {
                        Console.WriteLine("Active fail");
                        return 1;
                    }
                }
            }
            // This line is reached when the send fails or the status is neither accepted value.
            // With no result at all, the printed code is an empty string.
            Console.WriteLine("Active fail  common fail retcode=" + (opResult != null ? opResult.OPCode.ToString() : string.Empty));
            return 1; 
        }
        /// <summary>
        /// Queries one LUN mirror and returns its LunMirrorState as an int, printing a label. A bad
        /// ip, or a source or mirror id without the "rallenix_" prefix, prints an error and returns
        /// 0. midVolId is passed through unchecked.
        /// </summary>
        public static int GetLunMirrorState(string ip,string srcVolId,string mirVolId ,string midVolId,int lmtype)
        {
            if (!IPAddress.TryParse(ip, out _))
            {
                Console.WriteLine("ActiveVolume_error:ip " + ip + "地址格式不对");
                return 0;
            }

            if (!srcVolId.StartsWith("rallenix_"))
            {
                Console.WriteLine("ActiveVolume_error:srcVolId " + srcVolId + " 源卷id格式不对");
                return 0;
            }
            if (!mirVolId.StartsWith("rallenix_"))
            {
                Console.WriteLine("ActiveVolume_error:mirVolId " + mirVolId + " 镜像卷id格式不对");
                return 0;
            }
            LunMirrorStage lunmirror = null;
            OPResult opResult = null;
            List<Object> paraList = new List<object>();
            // The mirror is identified by the source, middle and mirror volume ids and by lmtype,
            // which is cast to LunMirrorType unchecked. The other constructor arguments are fixed.
            paraList.Add(new RALLENIXLunMirror("",0,srcVolId,midVolId,null,mirVolId,(LunMirrorType)lmtype,false,false));
            RALLENIXAction request = new RALLENIXAction(CommonDef.OSNAPPID, RALLENIXCommond.CMD_ADM_GET_MIRROR_INFO, ObjectType.LUNMIRROR, paraList);
            bool res = TestToolSendCommand.IssueQueryCommand(ip, request, ref opResult);
            // No placeholder is built here, so a failed or empty query leaves lunmirror null and
            // leads to the unknown branch.
            if (res && opResult != null && opResult.ItemList.Count > 0)
            {
                lunmirror = (LunMirrorStage)opResult.ItemList[0];
            }
            if (lunmirror == null)
            {
                Console.WriteLine("未知");
                return (int)LunMirrorState.LMSTATE_UNKNOWN;
            }
            else
            {
                switch (lunmirror.State)
                {
                    case LunMirrorState.LMSTATE_SRC_LOSE: Console.WriteLine("本地丢失"); break;
                    case LunMirrorState.LMSTATE_BOTH_LOSE: Console.WriteLine("两边丢失"); break;
                    case LunMirrorState.LMSTATE_SYNC: Console.WriteLine("异步刷新中"); break;
                    case LunMirrorState.LMSTATE_DISABLE: Console.WriteLine("禁用中"); break;
                    // Only the initializing and recovering states append InitPercent, for example
                    // "…50%" when InitPercent is 50.
                    case LunMirrorState.LMSTATE_INITIALIZING: Console.WriteLine("初始化中" + lunmirror.InitPercent.ToString() + "%"); break;
                    case LunMirrorState.LMSTATE_RECOVERING: Console.WriteLine("恢复中" + lunmirror.InitPercent.ToString() + "%"); break;
                    case LunMirrorState.LMSTATE_MIRROR_LOSE: Console.WriteLine("镜像丢失"); break;
                    case LunMirrorState.LMSTATE_UNINIT: Console.WriteLine("未初始化"); break;
                    case LunMirrorState.LMSTATE_NORDSY: Console.WriteLine("未就绪"); break;
                    case LunMirrorState.LMSTATE_OFFLINE: Console.WriteLine("离线"); break;
                    case LunMirrorState.LMSTATE_SUSPEND: Console.WriteLine("暂停"); break;
                    case LunMirrorState.LMSTATE_INACTIVE: Console.WriteLine("停用"); break;
                    case LunMirrorState.LMSTATE_UNKNOWN: Console.WriteLine("未知"); break;
                    case LunMirrorState.LMSTATE_ONLINE: Console.WriteLine("在线"); break;
                    default: Console.WriteLine("未知"); break;
                }
                return (int)lunmirror.State;
            }
        }
        /// <summary>
        /// Reports the HA mirror state of a source and a mirror volume, each spread over a
        /// comma-separated list of node addresses. It returns 0 after printing both states and also
        /// on any input error, and 1 only when an exception is caught.
        /// </summary>
        public static int GetDPHAstate(string srciplist,string srcpoolid,string srcVolId,string miriplist,string mirpoolid, string mirVolId)
        {
            try
            {
                // The 20-second sleep runs before any input check, so even a call with bad ids
                // takes at least that long.
                Thread.Sleep(20000);

                if (!srcVolId.StartsWith("rallenix_"))
                {
                    Console.WriteLine("GetDPHAstate_error:srcVolId " + srcVolId + " 源卷id格式不对");
                    return 0;
                }
                if (!mirVolId.StartsWith("rallenix_"))
                {
                    Console.WriteLine("GetDPHAstate_error:mirVolId " + mirVolId + " 镜像卷id格式不对");
                    return 0;
                }
                // The source side is described through haPriVolume. If no source node answers,
                // this local object is what DisplayDPHAState later formats, with a fresh HA_STATE.
                DPHAMirrorStage srcmirror = new DPHAMirrorStage();
                srcmirror.HAMirrorId = "";
                RALLENIXVolume tempvol = new RALLENIXVolume();
                tempvol.Id = srcVolId;
                tempvol.PoolId = srcpoolid;
                srcmirror.haPriVolume = new OSNHAVolume(tempvol,new HA_STATE());
                // The mirror side is described through haSubVolume, matching the issrc false
                // branch of DisplayDPHAState.
                DPHAMirrorStage mirmirror = new DPHAMirrorStage();
                mirmirror.HAMirrorId = "";
                RALLENIXVolume tempvol2 = new RALLENIXVolume();
                tempvol2.Id = mirVolId;
                tempvol2.PoolId = mirpoolid;
                mirmirror.haSubVolume = new OSNHAVolume(tempvol2,new HA_STATE());
                OPResult opResult = null;
                List<Object> paraList = new List<object>();
                // One request object serves both sides; paraList is cleared and refilled with the
                // side's stage before each query.
                RALLENIXAction request = new RALLENIXAction(CommonDef.OSNAPPID, RALLENIXCommond.CMD_ADM_GET_HA_MIRROR_INFO, ObjectType.DPHA, paraList);
                bool res = false;

                // On each side, only the first node whose volume mode reads as running is queried. The
                // break stops the loop even if that query fails, and an invalid ip anywhere before
                // it aborts the whole call with 0.
                string[] ipList = srciplist.Split(',');
                foreach (string ip in ipList)
                {
                    if (!IPAddress.TryParse(ip, out _))
                    {
                        Console.WriteLine("GetDPHAstate_error:ip " + ip + "地址格式不对");
                        return 0;
                    }

                    // The mode check runs GetVolumeActiveState silently against this node; nodes
                    // whose volume is not running are skipped without output.
                    if ((int)StorageMode.MODE_RUNNING == GetVolumeActiveState(ip, srcpoolid, srcVolId, false))
                    {
                        paraList.Clear();
                        paraList.Add(srcmirror);
                        res = TestToolSendCommand.IssueQueryCommand(ip, request, ref opResult);
                        // This reply is accepted only when OPCode is also 0, a stricter test than
                        // the one the Get* methods use. Otherwise srcmirror keeps its local
                        // default.
                        if (res && opResult != null && opResult.OPCode == 0 && opResult.ItemList.Count > 0)
                        {
                            srcmirror = (DPHAMirrorStage)opResult.ItemList[0];
                        }
                        break;
                    }                    
                }

                string[] ipList2 = miriplist.Split(',');
                foreach (string ip in ipList2)
                {
                    if (!IPAddress.TryParse(ip, out _))
                    {
                        Console.WriteLine("GetDPHAstate_error:ip " + ip + "地址格式不对");
                        return 0;
                    }

                    // Same selection for the mirror side: the first node whose mirror volume reads
                    // as running is queried, using mirpoolid and mirVolId.
                    if ((int)StorageMode.MODE_RUNNING == GetVolumeActiveState(ip, mirpoolid, mirVolId, false))
                    {
                        paraList.Clear();
                        paraList.Add(mirmirror);
                        res = TestToolSendCommand.IssueQueryCommand(ip, request, ref opResult);
                        if (res && opResult != null && opResult.OPCode == 0 && opResult.ItemList.Count > 0)
                        {
                            mirmirror = (DPHAMirrorStage)opResult.ItemList[0];
                        }
                        break;
                    }
                }

                // Both lines print even when no node on a side was running; that side then shows
                // the label derived from its default HA_STATE.
                Console.WriteLine("生产状态：" + DisplayDPHAState(srcmirror,true));   
                Console.WriteLine("容灾状态：" + DisplayDPHAState(mirmirror, false));   
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetDPHAstate:exception =" + ex.Message);
            }
            // Reached only after an exception has been caught and printed.
            return 1;
        }
        /// <summary>
        /// Turns one side's HA state into a label. issrc picks haPriVolume for the source side or
        /// haSubVolume for the mirror side. The checks run in a fixed order: negotiating first,
        /// then steady states when RecoveryValue is 0, and otherwise recovery progress. When no
        /// steady-state test matches, the empty string is returned.
        /// </summary>
        private static string DisplayDPHAState(DPHAMirrorStage stage,bool issrc)
        {
            string retMsg = string.Empty;
            if (issrc)
            {
                // Negotiating wins over every other field, so RecoveryValue and MirrorState are
                // not consulted in that case.
                if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_NEGOTIATING)
                {
                    retMsg = "协商中";
                }
                else if (stage.haPriVolume.haState.RecoveryValue == 0)
                {
                    // The first test that matches decides the label. For example, Local NORMAL
                    // with Mirror LOST fails the two joint tests and the local LOST test, then
                    // matches the mirror LOST test and yields 容灾丢失.
                    if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_NORMAL && stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_NORMAL)//两端正常
                    {
                        retMsg = "在线";
                    }
                    else if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_LOST && stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_LOST)//两端丢失
                    {
                        retMsg = "两端丢失";
                    }
                    else if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_LOST)//本地丢失
                    {
                        retMsg = "生产丢失";
                    }
                    else if (stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_LOST)//镜像端丢失
                    {
                        retMsg = "容灾丢失";
                    }
                    else if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_DIRTY)//本地脏数据
                    {
                        retMsg = "生产有脏数据";
                    }
                    else if (stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_DIRTY)//镜像端脏数据
                    {
                        retMsg = "容灾有脏数据";
                    }
                    else if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_UNKNOWN && stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_UNKNOWN)//两端未知
                    {
                        retMsg = "未知";
                    }
                    else if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_NO_INITED)//本地端未初始化
                    {
                        retMsg = "生产待初始化";
                    }
                    else if (stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_NO_INITED)//镜像端未初始化
                    {
                        retMsg = "容灾待初始化";
                    }
                    else if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_WAITING_RECOVERY)//本地等待恢复
                    {
                        retMsg = "生产待恢复";
                    }
                    else if (stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_WAITING_RECOVERY)//镜像端等待恢复
                    {
                        retMsg = "容灾待恢复";
                    }
                }
                else
                {
                    // When RecoveryValue is non-zero, a false MirrorFlag gives 集群失效 regardless of
                    // the local and mirror states.
                    if (!stage.haPriVolume.haState.MirrorFlag)//消除脑裂
                    {
                        retMsg = "集群失效";
                    }
                    else if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_WAITING_RECOVERY || stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_RECOVERING)//本地等待恢复
                    {
                        // The percentage comes from RecoveryPercentage, for example 生产恢复30% when
                        // it is 30.
                        retMsg = "生产恢复"+stage.haPriVolume.haState.RecoveryPercentage.ToString()+"%";
                    }
                    else if (stage.haPriVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_NO_INITED)//本地端未初始化
                    {
                        retMsg = "生产初始化" + stage.haPriVolume.haState.RecoveryPercentage.ToString() + "%";
                    }
                    else if (stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_NO_INITED)//镜像端未初始化
                    {
                        retMsg = "容灾初始化" + stage.haPriVolume.haState.RecoveryPercentage.ToString() + "%";
                    }
                    else if (stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_WAITING_RECOVERY || stage.haPriVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_RECOVERING)//镜像端等待恢复
                    {
                        retMsg = "容灾恢复" + stage.haPriVolume.haState.RecoveryPercentage.ToString() + "%";
                    }
                    else
                    {
                        // A recovery state that matches none of the tests above is reported as
                        // 容灾丢失 on the source side.
                        retMsg = "容灾丢失";
                    }
                }
            }
            else
            {
                // On the mirror side "local" is the DR volume, so the 生产 and 容灾 labels are swapped
                // compared with the source side.
                if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_NEGOTIATING)
                {
                    retMsg = "协商中";
                }
                else if (stage.haSubVolume.haState.RecoveryValue == 0)
                {
                    if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_NORMAL && stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_NORMAL)//两端正常
                    {
                        retMsg = "在线";
                    }
                    else if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_LOST && stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_LOST)//两端丢失
                    {
                        retMsg = "两端丢失";
                    }
                    else if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_LOST)//本地丢失
                    {
                        // The same states as in the source example, Local NORMAL with Mirror LOST,
                        // yield 生产丢失 here, because the lost mirror of the DR volume is the
                        // production side.
                        retMsg = "容灾丢失";
                    }
                    else if (stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_LOST)//镜像端丢失
                    {
                        retMsg = "生产丢失";
                    }
                    else if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_DIRTY)//本地脏数据
                    {
                        retMsg = "容灾有脏数据";
                    }
                    else if (stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_DIRTY)//镜像端脏数据
                    {
                        retMsg = "生产有脏数据";
                    }
                    else if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_UNKNOWN && stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_UNKNOWN)//两端未知
                    {
                        retMsg = "未知";
                    }
                    else if (stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_NO_INITED)//镜像端未初始化
                    {
                        // Mirror NO_INITED is tested before local NO_INITED here, the reverse of
                        // the source side's order, so when both hold the label is 生产待初始化.
                        retMsg = "生产待初始化";
                    }
                    else if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_NO_INITED)//本地端未初始化
                    {
                        retMsg = "容灾待初始化";
                    }
                    else if (stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_WAITING_RECOVERY)//镜像端等待恢复
                    {
                        retMsg = "生产待恢复";
                    }
                    else if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_WAITING_RECOVERY)//本地等待恢复
                    {
                        retMsg = "容灾待恢复";
                    }
                }
                else
                {
                    if (!stage.haSubVolume.haState.MirrorFlag)//消除脑裂
                    {
                        retMsg = "集群失效";
                    }
                    else if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_WAITING_RECOVERY || stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_RECOVERING)//本地等待恢复
                    {
                        // Local recovery on the mirror side is DR recovery, so the 容灾 label gets
                        // the percentage.
                        retMsg = "容灾恢复" + stage.haSubVolume.haState.RecoveryPercentage.ToString() + "%";
                    }
                    else if (stage.haSubVolume.haState.LocalState == HALOCAL_STATE.HALOCAL_NO_INITED)//本地端未初始化
                    {
                        retMsg = "容灾初始化" + stage.haSubVolume.haState.RecoveryPercentage.ToString() + "%";
                    }
                    else if (stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_NO_INITED)//镜像端未初始化
                    {
                        retMsg = "生产初始化" + stage.haSubVolume.haState.RecoveryPercentage.ToString() + "%";
                    }
                    else if (stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_WAITING_RECOVERY || stage.haSubVolume.haState.MirrorState == HAMIRROR_STATE.HAMIRROR_RECOVERING)//镜像端等待恢复
                    {
                        retMsg = "生产恢复" + stage.haSubVolume.haState.RecoveryPercentage.ToString() + "%";
                    }
                    else
                    {
                        // The fallback is 生产丢失 here, the counterpart of the source side's 容灾丢失.
                        retMsg = "生产丢失";
                    }
                }
            }
            // An empty string means no branch matched; the caller prints it as-is after the
            // prefix.
            return retMsg;
        }
    }
}
