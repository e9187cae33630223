/*
 * Runs the built tool on paths that end before any storage node answers: the help text, input it
 * refuses, and an address where no node listens.
 */
using Xunit;

namespace SolriRen.Tests
{
    /// <summary>The paths that end before the wire: usage, and input the tool refuses.</summary>
    public class CommandLineTests
    {
        [Fact]
        public void HelpPrintsTheUsageOfEveryCommand()
        {
            // Each of the eight commands must appear followed by " -", the start of its option
            // list, so dropping any one from the help fails this test.
            string output = Tool.Run("help");
            foreach (string command in new[] { "GetVolumeState", "GetVolumeActiveState", "GetVolumeInterState", "GetlmState", "GetDPHAState", "ActiveVolume", "GetPoolState", "GetPoolActiveState" })
                Assert.Contains(command + " -", output);
        }

        /// <summary>
        /// Matching uses Contains, so other output may surround the expected text. The first case
        /// passes no arguments, the fourth puts -pool ahead of -ip, and the last two give an octet
        /// over 255 and the volume id abc.
        /// </summary>
        [Theory]
        [InlineData("error parameter")]
        [InlineData("参数错误\n", "nosuchcommand")]
        [InlineData("参数太少必须要有4个参数", "GetVolumeState", "-ip=127.0.0.1", "-pool=p")]
        [InlineData("参数太少至少要有5个参数", "GetlmState", "-ip=127.0.0.1")]
        [InlineData("参数的格式不对", "GetVolumeState", "-pool=p", "-ip=127.0.0.1", "-vol=rallenix_a")]
        [InlineData("参数lmtype的格式不对", "GetlmState", "-ip=127.0.0.1", "-srcvol=rallenix_a", "-mirvol=rallenix_b", "-lmtype=x")]
        [InlineData("异步lunmirror需要有buffer卷信息", "GetlmState", "-ip=127.0.0.1", "-srcvol=rallenix_a", "-mirvol=rallenix_b", "-lmtype=1")]
        [InlineData("GetVolumeState_error:ip 300.1.1.1地址格式不对", "GetVolumeState", "-ip=300.1.1.1", "-pool=p", "-vol=rallenix_a")]
        [InlineData("GetVolumeState_error:volid abc 卷id格式不对", "GetVolumeState", "-ip=127.0.0.1", "-pool=p", "-vol=abc")]
        public void RefusesBadInput(string expected, params string[] args)
        {
            Assert.Contains(expected, Tool.Run(args));
        }

        [Fact]
        public void NodeThatDoesNotAnswerReadsAsUnknown()
        {
            Assert.Equal("未知\n", Tool.Run("GetVolumeState", "-ip=127.0.9.1", "-pool=p", "-vol=rallenix_a"));
        }
    }
}
