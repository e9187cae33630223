using RALLENIXPlatform.CommonDef;
using Xunit;

namespace SolriRen.Tests
{
    /// <summary>ActiveVolume, and GetDPHAState across two sites, against stand-in nodes.</summary>
    public class NodeCommandTests
    {
        [Fact]
        public void ActiveVolumeBringsAStandbyVolumeOnlineAndFailsOnAnUnknownOneOrACutReply()
        {
            using (Nodes nodes = new Nodes())
            {
                nodes.Start("127.0.6.1", Nodes.Volume("rallenix_a", "MODE_STANDBY", "STATE_HEALTHY", "U_READY"));
                // The node holds rallenix_a on MODE_STANDBY, so the activation succeeds and sets
                // it to MODE_RUNNING, which the next query reads back as running.
                Assert.Equal("Active success\n", Tool.Run("ActiveVolume", "-ip=127.0.6.1", "-pool=pool1", "-vol=rallenix_a"));
                Assert.Equal("运行中\n", Tool.Run("GetVolumeActiveState", "-ip=127.0.6.1", "-pool=pool1", "-vol=rallenix_a"));
                Assert.Equal("Active fail  common fail retcode=2\n", Tool.Run("ActiveVolume", "-ip=127.0.6.1", "-pool=pool1", "-vol=rallenix_z"));
                // This listener is on the command port, where ActiveVolume connects; it promises
                // 100 body bytes, sends 10 and closes, so no code arrives and retcode stays empty.
                Nodes.StartClosingMidReply("127.0.6.2", CommonDef.COMMANDPORT);
                Assert.Equal("Active fail  common fail retcode=\n", Tool.Run("ActiveVolume", "-ip=127.0.6.2", "-pool=pool1", "-vol=rallenix_a"));
            }
        }

        /// <summary>The production site has two nodes, the first with the volume on standby; the tool waits 20 s a run by design.</summary>
        [Fact]
        public void GetDPHAStateShowsTheStatesHeldByTheRunningNodes()
        {
            using (Nodes nodes = new Nodes())
            {
                nodes.Start("127.0.7.1", Nodes.Volume("rallenix_a", "MODE_STANDBY", "STATE_HEALTHY", "U_READY"),
                    Nodes.HAStage("haPriVolume", "rallenix_a", "<LocalState>HALOCAL_NORMAL</LocalState><MirrorState>HAMIRROR_NORMAL</MirrorState>"));
                nodes.Start("127.0.7.2", Nodes.Volume("rallenix_a", "MODE_RUNNING", "STATE_HEALTHY", "U_READY"),
                    Nodes.HAStage("haPriVolume", "rallenix_a", "<LocalState>HALOCAL_RECOVERING</LocalState><RecoveryValue>1</RecoveryValue><MirrorFlag>true</MirrorFlag><RecoveryPercentage>40</RecoveryPercentage>"));
                nodes.Start("127.0.7.3", Nodes.Volume("rallenix_b", "MODE_RUNNING", "STATE_HEALTHY", "U_READY"),
                    Nodes.HAStage("haSubVolume", "rallenix_b", "<LocalState>HALOCAL_NORMAL</LocalState><MirrorState>HAMIRROR_DIRTY</MirrorState>"));
                nodes.Start("127.0.7.4", Nodes.Volume("rallenix_b", "MODE_RUNNING", "STATE_HEALTHY", "U_READY"),
                    Nodes.HAStage("haSubVolume", "rallenix_b", "<LocalState>HALOCAL_LOST</LocalState><MirrorState>HAMIRROR_NORMAL</MirrorState>"));
                Assert.Equal("生产状态：生产恢复40%\n容灾状态：生产有脏数据\n", Tool.Run("GetDPHAState", "-srciplist=127.0.7.1,127.0.7.2", "-srcpool=pool1", "-srcvol=rallenix_a",
                    "-miriplist=127.0.7.3", "-mirpool=pool1", "-mirvol=rallenix_b"));
                Assert.Equal("生产状态：生产恢复40%\n容灾状态：容灾丢失\n", Tool.Run("GetDPHAState", "-srciplist=127.0.7.1,127.0.7.2", "-srcpool=pool1", "-srcvol=rallenix_a",
                    "-miriplist=127.0.7.4", "-mirpool=pool1", "-mirvol=rallenix_b"));
            }
        }
    }
}
