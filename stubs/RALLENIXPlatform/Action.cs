// A replacement for the storage node's client library: the request, the reply, the message header
// and the XML serializers of the wire format.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using RALLENIXPlatform.Generic;

namespace RALLENIXPlatform.Action
{
    public enum RALLENIXCommond
    {
        CMD_ADM_GET_VOLUME_INFO,
        CMD_ADM_GET_POOL_VOLUME_INFO,
        CMD_ADM_GET_POOL_INFO,
        CMD_ADM_ONLINE_VOLUME,
        CMD_ADM_GET_MIRROR_INFO,
        CMD_ADM_GET_HA_MIRROR_INFO
    }

    /// <summary>The kind of object a request is about; it decides the parameter and item types.</summary>
    public enum ObjectType
    {
        POOLRES,
        DISK,
        LUNMIRROR,
        DPHA
    }

    public enum OPStatus
    {
        OP_SUCCESS,
        OP_LUN_EXIST,
        OP_FAILED
    }

    /// <summary>A request: a command on an object type, with its parameters.</summary>
    public class RALLENIXAction
    {
        public int AppId;
        public RALLENIXCommond Command;
        public ObjectType ParaType;
        public List<object> ParaList;

        public RALLENIXAction()
        {
        }

        /// <summary>Keeps paraList itself, so later changes to that list are what is sent.</summary>
        public RALLENIXAction(int appId, RALLENIXCommond command, ObjectType type, List<object> paraList)
        {
            AppId = appId;
            Command = command;
            ParaType = type;
            ParaList = paraList;
        }
    }

    /// <summary>A reply: the status, the node's code and the items found.</summary>
    public class OPResult
    {
        public OPStatus Status;
        public int OPCode;
        public List<object> ItemList = new List<object>();
    }

    /// <summary>Sent first in every message, in a zero-padded buffer of MSGHEADERSIZE bytes.</summary>
    public class RALLENIXHeader
    {
        public int DataSize;
        public ObjectType ExtraType;
    }

    /// <summary>
    /// Serializes one message part that travels in a zero-padded buffer. Deserialize reads the
    /// root element alone and stops at its end, so the zeros after it are never parsed.
    /// </summary>
    public class PaddedXmlSerializer
    {
        private readonly XmlSerializer inner;

        public PaddedXmlSerializer(XmlSerializer inner)
        {
            this.inner = inner;
        }

        public void Serialize(Stream stream, object o)
        {
            inner.Serialize(stream, o);
        }

        public object Deserialize(Stream stream)
        {
            XmlReader reader = XmlReader.Create(stream);
            reader.MoveToContent();
            return inner.Deserialize(reader.ReadSubtree());
        }
    }

    public static class RALLENIXXmlSerializer
    {
        public static readonly PaddedXmlSerializer RALLENIXHeaderSerializer = new PaddedXmlSerializer(new XmlSerializer(typeof(RALLENIXHeader)));

        private static readonly ConcurrentDictionary<ObjectType, XmlSerializer> actionSerializers = new ConcurrentDictionary<ObjectType, XmlSerializer>();
        private static readonly ConcurrentDictionary<ObjectType, XmlSerializer> resultSerializers = new ConcurrentDictionary<ObjectType, XmlSerializer>();

        /// <summary>A serializer for a request whose parameters are of the types that type carries.</summary>
        public static XmlSerializer GetRelatedActionSerializer(ObjectType type)
        {
            return actionSerializers.GetOrAdd(type, t => new XmlSerializer(typeof(RALLENIXAction), t switch
            {
                ObjectType.POOLRES => new Type[] { typeof(string) },
                ObjectType.DISK => new Type[] { typeof(RALLENIXVolume) },
                ObjectType.LUNMIRROR => new Type[] { typeof(RALLENIXLunMirror) },
                ObjectType.DPHA => new Type[] { typeof(DPHAMirrorStage) },
                _ => Type.EmptyTypes
            }));
        }

        /// <summary>A serializer for a reply whose items are of the types that type's replies carry.</summary>
        public static XmlSerializer GetRelatedResultSerializer(ObjectType type)
        {
            return resultSerializers.GetOrAdd(type, t => new XmlSerializer(typeof(OPResult), t switch
            {
                ObjectType.POOLRES => new Type[] { typeof(StorageBasis), typeof(RALLENIXVolumeEx) },
                ObjectType.LUNMIRROR => new Type[] { typeof(LunMirrorStage) },
                ObjectType.DPHA => new Type[] { typeof(DPHAMirrorStage) },
                _ => Type.EmptyTypes
            }));
        }
    }
}
