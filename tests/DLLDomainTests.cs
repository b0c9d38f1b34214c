using System;
using System.BOI.Common;
using System.IO;
using Xunit;

namespace ZalvaRel.Tests
{
    /// <summary>
    /// The plug-in class that DLLDomain loads from this test assembly into a domain of its own.
    /// </summary>
    public class Plugin
    {
        public static int Seen;
        public event Action<int> Changed;

        public int Raise(int n)
        {
            Changed(n);
            return Seen;
        }

        public static void OnChanged(int n)
        {
            Seen = n;
        }
    }

    public class DLLDomainTests
    {
        [Fact]
        public void LoadInvokeHookAndUnLoad()
        {
            var dir = Path.GetDirectoryName(typeof(Plugin).Assembly.Location);
            var domain = new DLLDomain();
            domain.Load(dir, "ZalvaRel.Tests.dll", "ZalvaRel.Tests.Plugin");
            try
            {
                Assert.True(domain.SetEvent("Changed", typeof(Plugin), "OnChanged"));
                Assert.Equal(7, domain.InvokeFunc("Raise", 7));
                // The handler ran in the plug-in's domain, not in this one.
                Assert.Equal(0, Plugin.Seen);
            }
            finally
            {
                domain.UnLoad();
            }
            Assert.Null(domain.InvokeFunc("Raise", 7));
            Assert.False(domain.SetEvent("Changed", typeof(Plugin), "OnChanged"));
        }
    }
}
