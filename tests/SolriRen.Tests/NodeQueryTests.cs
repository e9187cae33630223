using RALLENIXPlatform.CommonDef;
using Xunit;

namespace SolriRen.Tests
{
    /// <summary>The query commands against one stand-in node on 127.0.5.1.</summary>
    public class NodeQueryTests : IClassFixture<NodeQueryTests.Node>
    {
        /// <summary>
        /// xUnit builds this fixture once for the class and disposes it after the last test, so all
        /// tests here share one node process and must leave its state as they found it.
        /// </summary>
        public class Node : Nodes
        {
            public Node()
            {
                Start("127.0.5.1",
                    Pool("pool1", "MODE_STANDBY", "STATE_HEALTHY"),
                    Volume("rallenix_a", "MODE_RUNNING", "STATE_HEALTHY", "U_READY"),
                    Volume("rallenix_b", "MODE_STANDBY", "STATE_OFFLINE", "U_NOT_READY"),
                    LunMirror("rallenix_a", "", "rallenix_b", "LM_SYNC", "LMSTATE_ONLINE", 100),
                    LunMirror("rallenix_a", "rallenix_c", "rallenix_b", "LM_ASYNC", "LMSTATE_INITIALIZING", 35));
            }
        }

        /// <summary>
        /// Taking the fixture as a parameter is what makes xUnit start the node before these tests
        /// run.
        /// </summary>
        public NodeQueryTests(Node node)
        {
        }

        [Fact]
        public void GetVolumeStatePrintsTheStateHeldAndUnknownWhenTheReplyIsCutShort()
        {
            Assert.Equal("离线\n", Tool.Run("GetVolumeState", "-ip=127.0.5.1", "-pool=pool1", "-vol=rallenix_b"));
            // A second listener on the query port sends a header that promises more body than it
            // gives; the cut reply prints as unknown, not as an error.
            Nodes.StartClosingMidReply("127.0.5.2", CommonDef.QUERYPORT);
            Assert.Equal("未知\n", Tool.Run("GetVolumeState", "-ip=127.0.5.2", "-pool=pool1", "-vol=rallenix_b"));
        }

        [Fact]
        public void GetPoolStatePrintsTheStateHeld()
        {
            Assert.Equal("在线\n", Tool.Run("GetPoolState", "-ip=127.0.5.1", "-pool=pool1"));
        }

        [Fact]
        public void GetVolumeActiveStatePrintsTheModeHeld()
        {
            Assert.Equal("运行中\n", Tool.Run("GetVolumeActiveState", "-ip=127.0.5.1", "-pool=pool1", "-vol=rallenix_a"));
        }

        [Fact]
        public void GetPoolActiveStatePrintsTheModeHeld()
        {
            Assert.Equal("待命\n", Tool.Run("GetPoolActiveState", "-ip=127.0.5.1", "-pool=pool1"));
        }

        [Fact]
        public void GetVolumeInterStatePicksTheNamedVolumeOutOfThePool()
        {
            // The internal-link state U_NOT_READY of rallenix_b is read from the list of pool1's
            // volumes, which also holds rallenix_a.
            Assert.Equal("未就绪\n", Tool.Run("GetVolumeInterState", "-ip=127.0.5.1", "-pool=pool1", "-vol=rallenix_b"));
        }

        [Fact]
        public void GetlmStatePrintsTheMirrorOfThatType()
        {
            // Both mirrors share source and mirror volumes, so lmtype picks one: 0 finds the
            // synchronous mirror, which is online, and 1 finds the asynchronous one through buffer
            // rallenix_c, which is initializing at 35 percent.
            Assert.Equal("在线\n", Tool.Run("GetlmState", "-ip=127.0.5.1", "-srcvol=rallenix_a", "-mirvol=rallenix_b", "-lmtype=0"));
            Assert.Equal("初始化中35%\n", Tool.Run("GetlmState", "-ip=127.0.5.1", "-srcvol=rallenix_a", "-mirvol=rallenix_b", "-lmtype=1", "-midvol=rallenix_c"));
        }
    }
}
