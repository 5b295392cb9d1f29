/*
 * Checks how reads are counted, both through DOTR900.ProcessRead and on a DeviceMemory built on
 * its own, which exposes LastTag as a method rather than a property and has ClearLastTag.
 */
using Xunit;

namespace SelvaVel.Tests
{
    public class DeviceMemoryTests
    {
        [Fact]
        public void BlankReadsAreIgnoredAndLeaveTheLastTag()
        {
            DOTR900 reader = new DOTR900();

            reader.ProcessRead("A1");
            // An empty read and an all-space read are both expected to change neither LastTag nor
            // TagsReadQty, which stays at the one tag from A1.
            reader.ProcessRead("");
            reader.ProcessRead("  ");

            Assert.Equal("A1", reader.Memory.LastTag.Id);
            Assert.Equal(1, reader.Memory.TagsReadQty);
        }

        [Fact]
        public void ReadsOfOneIdCountUnderOneEntryWhateverTheSpacesAroundIt()
        {
            DOTR900 reader = new DOTR900();

            reader.ProcessRead("A1");
            // The padded read is expected to match A1, so the three reads give one entry with Qtd
            // 3 and TagsReadQty 1.
            reader.ProcessRead(" A1 ");
            reader.ProcessRead("A1");

            Assert.Equal(1, reader.Memory.TagsReadQty);
            var tag = Assert.Single(reader.Memory.Tags);
            Assert.Equal("A1", tag.Id);
            Assert.Equal(3, tag.Qtd);
        }

        [Fact]
        public void ClearForgetsEveryTagAndTheLastTag()
        {
            DOTR900 reader = new DOTR900();
            reader.ProcessRead("A1");

            reader.Memory.Clear();

            Assert.Equal(0, reader.Memory.TagsReadQty);
            // After Clear, the last tag counts as invalid instead of still pointing at A1.
            Assert.False(reader.Memory.isLastTagValid);
        }

        [Fact]
        public void OlderDeviceMemoryCountsRepeatsAndClearsTheLastTag()
        {
            DeviceMemory memory = new DeviceMemory();

            memory.ProcessRead("A1");
            memory.ProcessRead("A1");
            Assert.Equal(2, Assert.Single(memory.Tags).Qtd);

            // Clearing only the last tag makes LastTag() return null.
            memory.ClearLastTag();
            Assert.Null(memory.LastTag());
        }
    }
}
