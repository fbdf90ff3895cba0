using System;
using Xunit;

namespace AlneRa.Tests
{
    public class ConfigurationTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public bool Enabled { get; set; }
        }

        // I17: a configuration object is stored under its registry key and read back.
        [Fact]
        public void StoreThenLoadReadsBackEveryPublicProperty()
        {
            string root = @"Software\AlneRaTests\" + Guid.NewGuid().ToString("N");
            const string manager = "Autodesk.Private.InfoCenter.ConfigManager";
            Internals.Call(Internals.New(manager, root, false), "Store", new Sample { Name = "feed", Count = 7, Enabled = true });
            var loaded = new Sample();
            Internals.Call(Internals.New(manager, root, false), "Load", loaded);
            Assert.Equal("feed", loaded.Name);
            Assert.Equal(7, loaded.Count);
            Assert.True(loaded.Enabled);
        }
    }
}
