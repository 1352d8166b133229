/*
 * Checks the XML settings store and the event pool. Edited keys are saved and read back by a new
 * AppSettingsXML. The store falls back to built-in defaults when config is damaged or missing. A
 * UEventPool goes through subscribe, fire, unsubscribe and unpublish.
 */
using System;
using System.IO;
using Common.SettingsXML;
using UEventPools;
using Xunit;

namespace DalriLin.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SettingsSaveAndLoadAgain()
        {
            var settings = new AppSettingsXML();
            // A fresh AppSettingsXML already holds defaults, such as BaudRate 9600 and a
            // DevConnectBaudRate list that contains 115200.
            Assert.Equal("9600", settings.Base.Getbykey("MechanismDevSettings", "BaudRate"));
            Assert.Contains("115200", settings.Base.Base["DevConnectBaudRate"].Values);

            // Both setters change an existing key. After Save, a second instance reads the edits
            // back, and BaudRate parses to the int 9600.
            settings.Base.setbykeyinsection("MechanismDevSettings", "Port", "/dev/ttyUSB7");
            settings.Base.Setbykey("FileDevSettings", "FileName", "work");
            Assert.True(settings.Save());

            var again = new AppSettingsXML();
            Assert.Equal("/dev/ttyUSB7", again.Base.Getbykey("MechanismDevSettings", "Port"));
            Assert.Equal(9600, again.Base.GetIntFromSettings("MechanismDevSettings", "BaudRate"));
            Assert.Equal("work", again.Base.Getbykey("FileDevSettings", "FileName"));
        }

        [Fact]
        public void DamagedOrMissingConfigGetsTheTemplate()
        {
            var settings = new AppSettingsXML();
            string file = settings.LoadObj.FileName;

            // Unparsable XML still makes LoadAll return true, with the defaults in place, such as
            // Port COM1.
            File.WriteAllText(file, "<Settings><broken>");
            Assert.True(settings.LoadAll());
            Assert.Equal("COM1", settings.Base.Getbykey("MechanismDevSettings", "Port"));

            // With the file deleted, Loadall returns a non-null result and writes the file again
            // with defaults such as ReadTimeout 1000.
            File.Delete(file);
            Assert.NotNull(settings.Loadall());
            Assert.True(File.Exists(file));
            Assert.Equal("1000", settings.Base.Getbykey("MechanismDevSettings", "ReadTimeout"));
        }

        [Fact]
        public void EventPoolSubscribeFireUnsubscribeUnpublish()
        {
            var pool = new UEventPool();
            int got = 0, calls = 0;
            UEventPools.MulticastDelegate handler = (s, e) => { calls++; got = ElementEventArgs.GetIntValueFromEventArg(e); };

            pool.Subscribe("OnMaxCh", handler);
            pool.FireEvent("OnMaxCh", new ElementEventArgs(42));
            Assert.Equal(1, calls);
            Assert.Equal(42, got);

            pool.UnSubscribe("OnMaxCh", handler);
            pool.FireEvent("OnMaxCh", new ElementEventArgs(7));
            Assert.Equal(1, calls);

            pool.Subscribe("OnMaxCh", handler);
            // UnPublish drops the event name together with its subscribers, so the later fire
            // reaches no handler and calls stays 1.
            pool.UnPublish("OnMaxCh");
            pool.FireEvent("OnMaxCh", new ElementEventArgs(8));
            Assert.Equal(1, calls);
        }
    }
}
