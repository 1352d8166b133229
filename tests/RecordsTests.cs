using System;
using SelbeMex.units;
using Termostat.Drivers;
using Termostat.Drivers.FDEV;
using Xunit;

namespace DalriLin.Tests
{
    /// <summary>
    /// Records of the archive, NS and events screens as the work-file layer (FileWorkProtocol)
    /// builds them from the bytes of a record the test made.
    /// </summary>
    public class RecordsTests
    {
        static FileWorkProtocol Protocol()
        {
            return new FileWorkProtocol(new FDevBase(null));
        }

        /// <summary>time 0..7 (year u16, month, day, hour, minute, seconds u16), then u16 words.</summary>
        static byte[] Rec(int len, DateTime dt, params ushort[] words)
        {
            byte[] b = new byte[len];
            BitConverter.GetBytes((ushort)dt.Year).CopyTo(b, 0);
            b[2] = (byte)dt.Month; b[3] = (byte)dt.Day; b[4] = (byte)dt.Hour; b[5] = (byte)dt.Minute;
            BitConverter.GetBytes((ushort)dt.Second).CopyTo(b, 6);
            for (int i = 0; i < words.Length; i++)
                BitConverter.GetBytes(words[i]).CopyTo(b, 8 + i * 2);
            return b;
        }

        [Fact]
        public void NsArchive_RecordFromWorkFileBytes_HasChannelAndText()
        {
            var dt = new DateTime(2023, 5, 10, 12, 30, 0);
            // state 4 = БД2 ТВ2, event 13 = temperature bit of channel 2
            NSRecord r = Protocol().convertarraytoNS(Rec(16, dt, 4, 13));
            Assert.Equal(dt, r.DateAndTime);
            Assert.Equal((ushort)4, r.Channal);
            Assert.Equal("БД2 ТВ2", r.ChStr);
            Assert.Equal("НС по температуре t2", r.Text);
            var copy = new NSRecord(r);
            Assert.Equal(r.Text, copy.Text);
        }

        [Fact]
        public void EventsJournal_RecordFromWorkFileBytes_TextFromTranslator()
        {
            var dt = new DateTime(2022, 1, 2, 3, 4, 5);
            // group 6 (общие), code 9 "Архивы удалены"
            AdmEventsRecord r = Protocol().convertarraytoAdmEvents(Rec(32, dt, 6, 9));
            Assert.Equal(dt, r.DateAndTime);
            Assert.Equal((ushort)6, r.Ch);
            Assert.Equal("Общие", r.ChStr);
            Assert.Equal("Архивы удалены", r.Text);
        }

        [Fact]
        public void IntervalArchive_PressureNsBit_MarksPressure()
        {
            var a = new Archive();
            a.TV1.count = 2;
            a.TV1.P[0] = 0.5f;
            a.TV1.P[1] = 0.25f;
            a.TV1.T[0] = 70f;
            a.TV1.T[1] = 60f;
            a.TV1.ns = 1 | 1u << 12; // bit 0: P1, bit 12: t1
            var r = new RecordEx(a.TV1, Termostat.Common.Interfaces.ArchType.DayArhiv);
            Assert.StartsWith("!", r.sP1);
            Assert.DoesNotContain("!", r.sP2);
            // в отчете знак - после значения, у той же температуры
            Assert.EndsWith("!", r.setsti_p(0));
            Assert.DoesNotContain("!", r.setsti_p(1));
            Assert.Equal("!", r.SNS);
            Assert.False(r.M_ns1);
        }

        [Fact]
        public void SumNs_SetBitsOnly()
        {
            var names = new SumNsTranslator().Translate(1u << 20, 1u);
            Assert.Equal(new[] { "НС по разности температур dt", "НС по теплу Q" }, names.ToArray());
        }
    }
}
