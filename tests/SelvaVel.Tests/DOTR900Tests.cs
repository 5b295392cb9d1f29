/*
 * Checks DOTR900 against UHFAPI_NET, whose tags in the field are the EPCs listed in the
 * UHFAPI_FIELD environment variable. Each reader test sets that variable, starts and stops reads,
 * and checks the tag counts in reader.Memory. A continuous read reports the field once and then
 * again about every 100 ms, so tests sleep to let ticks land and sleep again to prove they
 * stopped. Tests run one at a time because the variable is shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

// Every reader test sets UHFAPI_FIELD, which the whole process shares.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelvaVel.Tests
{
    public class DOTR900Tests
    {
        private static DOTR900 ReaderWithField(String field)
        {
            // Null removes the variable, which makes UHFAPI_Open report no reader attached.
            Environment.SetEnvironmentVariable("UHFAPI_FIELD", field);
            return new DOTR900();
        }

        private static int[] Counts(DOTR900 reader)
        {
            return reader.Memory.Tags.Select(tag => tag.Qtd).ToArray();
        }

        [Fact]
        public void SingleReadRecordsOnlyTheFirstTagAndRaisesChanged()
        {
            DOTR900 reader = ReaderWithField("E1 E2");
            int changed = 0;
            reader.Changed += () => changed++;

            // Without continuous, only the field's first tag is recorded.
            reader.StartReading();

            var tag = Assert.Single(reader.Memory.Tags);
            Assert.Equal("E1", tag.Id);
            Assert.Equal(1, tag.Qtd);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void ContinuousReadRecordsEveryTagUntilStopReading()
        {
            DOTR900 reader = ReaderWithField("E1,E2 E3");

            reader.StartReading(continuous: true);
            // With a 100 ms timer, 500 ms allows about four rereads after the first report, so
            // each count should pass 1.
            Thread.Sleep(500);
            reader.StopReading();

            Assert.Equal(new[] { "E1", "E2", "E3" }, reader.Memory.Tags.Select(tag => tag.Id));
            int[] counts = Counts(reader);
            Assert.All(counts, qtd => Assert.True(qtd > 1));
            // A running timer would add about three reads in 300 ms, so unchanged counts show
            // StopReading stopped it.
            Thread.Sleep(300);
            Assert.Equal(counts, Counts(reader));
        }

        [Fact]
        public void StartReadingClearsTheMemoryUnlessAskedToKeepIt()
        {
            DOTR900 reader = ReaderWithField("E1");
            reader.StartReading();
            // Keeping the memory makes the second read of E1 add to its entry: 1 + 1 = 2.
            reader.StartReading(clearDeviceMemory: false);
            Assert.Equal(2, Assert.Single(reader.Memory.Tags).Qtd);

            // UHFAPI_Inventory reads the variable on each call, so the next StartReading sees E2
            // without a new reader.
            Environment.SetEnvironmentVariable("UHFAPI_FIELD", "E2");
            reader.StartReading();
            var tag = Assert.Single(reader.Memory.Tags);
            Assert.Equal("E2", tag.Id);
            Assert.Equal(1, tag.Qtd);
        }

        [Fact]
        public void WithNoReaderStartReadingReadsNothing()
        {
            DOTR900 reader = ReaderWithField(null);

            // With no reader attached, even a continuous read records nothing.
            reader.StartReading(continuous: true);

            Assert.Empty(reader.Memory.Tags);
            Assert.False(reader.isActive());
        }

        [Fact]
        public void ReadTagEventHandsTheCallerEachTagRead()
        {
            DOTR900 reader = ReaderWithField("E1 E2");
            List<String> read = new List<String>();
            reader.ReadTagEvent(tag => read.Add(tag));

            reader.StartReading(continuous: true);
            // UHFAPI_Inventory reports the field once before its timer starts, so E1 and E2 come
            // first; Take(2) ignores any tick that lands before StopReading.
            reader.StopReading();

            Assert.Equal(new[] { "E1", "E2" }, read.Take(2));
        }

        [Fact]
        public void LinkLostAndPowerResumeRunTheCallbacksAndCloseTheReader()
        {
            DOTR900 reader = ReaderWithField("E1");
            int lost = 0, resumed = 0;
            reader.LinkLostEvent(() => lost++);
            reader.PowerResumeEvent(() => resumed++);

            reader.StartReading();
            Assert.True(reader.isActive());
            // DropLink raises the link-lost event as the handheld would.
            reader.R900APP.DropLink();
            Assert.Equal(1, lost);
            Assert.False(reader.isActive());

            // The reader is opened again so that the next check shows the power resume closing it.
            reader.StartReading();
            reader.R900APP.ResumePower();
            Assert.Equal(1, resumed);
            Assert.False(reader.isActive());
        }

        [Fact]
        public void TickChangedIsRaisedUntilStopTickerChange()
        {
            DOTR900 reader = new DOTR900();
            int ticks = 0;
            ManualResetEventSlim ticked = new ManualResetEventSlim();
            reader.TickChanged += () => { Interlocked.Increment(ref ticks); ticked.Set(); };

            reader.StartTickerChange();
            // Waits up to 3 s for the first tick instead of assuming a tick period.
            Assert.True(ticked.Wait(3000));
            reader.StopTickerChange();

            int seen = Volatile.Read(ref ticks);
            // No new ticks in 1.5 s shows StopTickerChange stopped the ticker.
            Thread.Sleep(1500);
            Assert.Equal(seen, Volatile.Read(ref ticks));
        }
    }
}
