/*
 * Tests the meter drivers against a serial peer. MeterStandIn links two pseudo-terminals with
 * socat, runs meter.py on the far one and hands out settings that point at the near one. Each test
 * then builds a protocol over MechanismDev, opens it and reads registers, pages or archive
 * records. Faults are switched at run time by writing a word into the file whose path the script
 * was started with. Dispose kills both processes and removes the temporary directory. The
 * work-file test starts no processes: it detects the generation from an 8-byte header followed by
 * 256 zero bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DalriLin.Drivers.MDEV;
using DalriLin.Drivers.Test;
using SelbeMex.Protocol.MDEV;
using Termostat.Common.Interfaces;
using Termostat.Drivers.FDEV;
using Unversal.Interfaces;
using Unversal.SectionSettings;
using Xunit;
using AppContext = Termostat.units.AppContext;

namespace DalriLin.Tests
{
    /// <summary>
    /// socat pty pair + the meter stand-in (stubs/meter/meter.py) on its far end; stopped on Dispose.
    /// </summary>
    public sealed class MeterStandIn : IDisposable
    {
        /// <summary>
        /// Path of the near pty link, which the driver opens through Settings(); meter.py listens
        /// on the far link ttyB.
        /// </summary>
        public readonly string Port;
        public readonly string Dir;
        /// <summary>
        /// Path passed to the script as --fault-file; Fault() is the only writer.
        /// </summary>
        private readonly string FaultFile;
        private readonly Process socat;
        private readonly Process meter;

        /// <summary>
        /// fwdate goes to --fwdate, image (when given) goes to --image, and extra is appended
        /// verbatim after the fixed options, so a test can add further --set options.
        /// </summary>
        public MeterStandIn(uint fwdate, string image = null, string extra = "")
        {
            // Every instance gets its own directory, so the ttyA/ttyB links and fault files of
            // different instances never share names.
            Dir = Path.Combine(Path.GetTempPath(), "meter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Port = Path.Combine(Dir, "ttyA");
            string far = Path.Combine(Dir, "ttyB");
            FaultFile = Path.Combine(Dir, "fault");
            string args = "\"" + Script() + "\" --port " + far + " --fwdate " + fwdate + " --set 1400=1 --fault-file " + FaultFile + " " + extra;
            if (image != null)
                args += " --image " + image;
            // raw,echo=0 on both ends makes socat pass binary frames through unchanged; link=
            // creates the symlinks that Port and far name.
            socat = Start("socat", "pty,raw,echo=0,link=" + Port + " pty,raw,echo=0,link=" + far);
            try
            {
                // Polls at 50 ms intervals, up to 100 times (about 5 s), for both links to appear;
                // if they never do, the loop just ends and the script is started anyway.
                for (int i = 0; i < 100 && !(File.Exists(Port) && File.Exists(far)); i++)
                    Thread.Sleep(50);
                meter = Start("python3", args);
                // Blocks until the script prints its first line, so no test sends a request before
                // the far end is listening.
                meter.StandardOutput.ReadLine(); // "meter: listening on ..."
            }
            catch
            {
                // Kills whatever already started and removes the directory; Dispose skips the
                // process that is still null.
                Dispose();
                throw;
            }
        }

        /// <summary>crc, exception, silent; "" - normal answers.</summary>
        public void Fault(string kind)
        {
            // Overwrites the whole file, so it only ever holds the latest fault word.
            File.WriteAllText(FaultFile, kind);
        }

        /// <summary>Settings the program keeps in config.xml, pointing at the pty.</summary>
        public UniversalSettings Settings()
        {
            // Only the MechanismDevSettings section is filled: address 1, the pty path, 9600 baud,
            // both timeouts 300 and RTS off.
            var s = new UniversalSettings();
            s.Setbykey("MechanismDevSettings", "Address", "1");
            s.Setbykey("MechanismDevSettings", "Port", Port);
            s.Setbykey("MechanismDevSettings", "BaudRate", "9600");
            s.Setbykey("MechanismDevSettings", "ReadTimeout", "300");
            s.Setbykey("MechanismDevSettings", "WriteTimeout", "300");
            s.Setbykey("MechanismDevSettings", "RTS", "False");
            return s;
        }

        /// <summary>
        /// Walks up from the test output directory to the file-system root and returns the first
        /// stubs/meter/meter.py found; it throws only when no ancestor has one.
        /// </summary>
        private static string Script()
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "stubs", "meter", "meter.py");
                if (File.Exists(p))
                    return p;
            }
            throw new FileNotFoundException("stubs/meter/meter.py");
        }

        private static Process Start(string file, string args)
        {
            // Standard output is redirected so the constructor can read the ready line;
            // redirection requires UseShellExecute = false.
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            return Process.Start(psi);
        }

        public void Dispose()
        {
            // The meter is killed before socat; exceptions from Kill or WaitForExit (for example,
            // a process that has already exited) are swallowed, and each wait is capped at 2 s.
            foreach (var p in new[] { meter, socat })
            {
                if (p == null)
                    continue;
                try { p.Kill(); p.WaitForExit(2000); } catch { }
            }
            // The recursive delete removes the links and the fault file; a failure here is ignored
            // so Dispose never throws.
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    public class DeviceTests
    {
        const uint FwV1 = 150619; // 15.06.19
        const uint FwV2 = 151022; // 15.10.22

        /// <summary>
        /// ValidateDev must return DevV1 for FwV1 and DevV2 for FwV2, using nothing but the
        /// firmware date the script reports.
        /// </summary>
        [Theory]
        [InlineData(FwV1, ConnectionType.DevV1)]
        [InlineData(FwV2, ConnectionType.DevV2)]
        public void MeterGenerationIsDetected(uint fwdate, ConnectionType expected)
        {
            using (var m = new MeterStandIn(fwdate))
            {
                var protocol = new TestDevProtocol(new MechanismDev(m.Settings()));
                Assert.Equal(expected, protocol.ValidateDev());
            }
        }

        [Fact]
        public void FailedReadsOfTheDetectionProtocolGiveNull()
        {
            using (var m = new MeterStandIn(FwV1))
            {
                var protocol = new TestDevProtocol(new MechanismDev(m.Settings()));
                // страницы 4096 нет: прибор подтверждает команду, но страницу не шлёт
                protocol.Open();
                Assert.Null(protocol.GetSheetNOC(4096));
                protocol.Close();
                // прибор отвечает исключением: повтор, затем null, а не нули
                m.Fault("exception");
                // The fault is switched only after Close, so the page read above saw normal
                // answers.
                Assert.Null(protocol.ReadBytesMassiveNO(1606, 2));
            }
        }

        [Theory]
        [InlineData(1u, 200120u, ConnectionType.FileV1)]
        [InlineData(0x65u, 50522u, ConnectionType.FileV2)]
        public void WorkFileGenerationIsDetected(uint code, uint version, ConnectionType expected)
        {
            // Header layout: the 4-byte code at offset 0 and the 4-byte version at offset 4, in
            // BitConverter's machine byte order. For example, code 1 with version 200120 must give
            // FileV1, and code 0x65 with version 50522 must give FileV2.
            string file = Path.Combine(Path.GetTempPath(), "workfile-" + Guid.NewGuid().ToString("N"));
            byte[] data = new byte[8 + 256];
            BitConverter.GetBytes(code).CopyTo(data, 0);
            BitConverter.GetBytes(version).CopyTo(data, 4);
            File.WriteAllBytes(file, data);
            try
            {
                // The file name goes into the shared AppContext settings, which FileDev reads; the
                // key stays set after the test.
                Singleton<AppContext>.Instance.iuniversalSettings.Setbykey("FileDevSettings", "FileName", file);
                var protocol = new TestFileProtocol(new FileDev(Singleton<AppContext>.Instance.iuniversalSettings));
                Assert.Equal(expected, protocol.ValidateDev());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RegisterIsReadLowByteFirst()
        {
            // The expected bytes are 0x03020104 laid out least significant byte first (04 01 02
            // 03), so two registers read at 1372 come back as a little-endian 32-bit value.
            using (var m = new MeterStandIn(FwV1, null, "--set 1372=0x03020104"))
            {
                var protocol = new MDevProtocol(new MechanismDev(m.Settings()));
                Assert.True(protocol.Open(0));
                // Called between Open(0) and Close(0), which hold the port for it.
                byte[] mode = protocol.ReadBytesMassive_not_reopen(1372, 2);
                protocol.Close(0);
                Assert.False(protocol.HasError);
                Assert.Equal(new byte[] { 0x04, 0x01, 0x02, 0x03 }, mode);
            }
        }

        [Fact]
        public void PageIsReadAfterCommand25()
        {
            string image = Path.Combine(Path.GetTempPath(), "flash-" + Guid.NewGuid().ToString("N"));
            byte[] flash = new byte[4096 * 256];
            // Each byte is (page + offset*7) truncated to a byte, so neighbouring pages differ.
            // For example, page 1000 starts at byte 256000 and holds (1000 + 1792000) mod 256 =
            // 232 there.
            for (int i = 0; i < flash.Length; i++)
                flash[i] = (byte)(i / 256 + i * 7);
            File.WriteAllBytes(image, flash);
            try
            {
                using (var m = new MeterStandIn(FwV1, image))
                {
                    var protocol = new MDevProtocol(new MechanismDev(m.Settings()));
                    Assert.True(protocol.Open(0));
                    // The page must equal image bytes 1000*256 to 1000*256+255, that is 256000 to
                    // 256255.
                    byte[] page = protocol.GetSheetNOC(1000);
                    protocol.Close(0);
                    Assert.Equal(new ArraySegment<byte>(flash, 1000 * 256, 256).ToArray(), page);
                }
            }
            finally
            {
                File.Delete(image);
            }
        }

        [Fact]
        public void HourArchiveIsWalkedOldestToEnd()
        {
            string image = Path.Combine(Path.GetTempPath(), "flash-" + Guid.NewGuid().ToString("N"));
            byte[] flash = new byte[4096 * 256];
            // 0xFF fills every page; WriteHour marks a page as used.
            for (int i = 0; i < flash.Length; i++)
                flash[i] = 0xFF;
            // ring wrapped: the newest record in page 64, the two older ones at the end of the area
            WriteHour(flash, 1518, new DateTime(2024, 3, 1, 10, 0, 0));
            WriteHour(flash, 1519, new DateTime(2024, 3, 1, 11, 0, 0));
            WriteHour(flash, 64, new DateTime(2024, 3, 1, 12, 0, 0));
            File.WriteAllBytes(image, flash);
            try
            {
                using (var m = new MeterStandIn(FwV1, image))
                {
                    var protocol = new MDevProtocol(new MechanismDev(m.Settings()));
                    Assert.True(protocol.Open(0));
                    // GetArhive(null, 2, 1) gives the newest record (12:00) and (null, 3, 1) the
                    // oldest (10:00). Repeated (null, 4, 1) calls then step forward (11:00, 12:00)
                    // until null with ERRNO -4. A time of 10:30 with second argument 1 gives the
                    // 11:00 record. A second argument of 9 gives -3, and 5 as the last argument
                    // gives null with -4.
                    Assert.Equal(12, Hour(protocol.GetArhive(null, 2, 1)));
                    Assert.Equal(10, Hour(protocol.GetArhive(null, 3, 1)));
                    Assert.Equal(11, Hour(protocol.GetArhive(null, 4, 1)));
                    Assert.Equal(12, Hour(protocol.GetArhive(null, 4, 1)));
                    Assert.Null(protocol.GetArhive(null, 4, 1));
                    Assert.Equal(-4, protocol.ERRNO);
                    Assert.Equal(11, Hour(protocol.GetArhive(new DateTime(2024, 3, 1, 10, 30, 0), 1, 1)));
                    Assert.Null(protocol.GetArhive(null, 9, 1));
                    Assert.Equal(-3, protocol.ERRNO);
                    Assert.Null(protocol.GetArhive(null, 2, 5));
                    Assert.Equal(-4, protocol.ERRNO);
                    protocol.Close(0);
                }
            }
            finally
            {
                File.Delete(image);
            }
        }

        /// <summary>
        /// Writes the DateToBytes bytes at the start of the page, then zeroes bytes 8 to 255.
        /// </summary>
        private static void WriteHour(byte[] flash, int page, DateTime dt)
        {
            MDevProtocol.DateToBytes(dt).CopyTo(flash, page * 256);
            for (int i = 8; i < 256; i++)
                flash[page * 256 + i] = 0;
        }

        /// <summary>
        /// A record must be 248 bytes long; its hour is taken from the time decoded at offset 0.
        /// </summary>
        private static int Hour(byte[] record)
        {
            Assert.NotNull(record);
            Assert.Equal(248, record.Length);
            return DalriLin.Common.BConverter.getDtime(record, 0).Hour;
        }

        [Theory]
        [InlineData("crc", 9, "CRC")]
        [InlineData("exception", 4, "Исключение")]
        [InlineData("silent", -1, "Нет ответа")]
        public void BadAnswerGivesErrnoAndStatus(string fault, int errno, string status)
        {
            using (var m = new MeterStandIn(FwV1))
            {
                var protocol = new MDevProtocol(new MechanismDev(m.Settings()));
                m.Fault(fault);
                // The fault is already set, yet Open(0) must still succeed; only the register read
                // reports the error.
                Assert.True(protocol.Open(0));
                protocol.ReadBytesMassive_not_reopen(1372, 2);
                Assert.True(protocol.HasError);
                Assert.Equal(errno, protocol.ERRNO);
                Assert.Contains(status, protocol.BusStatus);
                protocol.Close(0);
            }
        }
    }
}
