/*
 * Registers the add-in, checks Word's add-in key under HKEY_LOCAL_MACHINE, then unregisters it and
 * checks that the key is gone.
 */
using AddinExpress.MSO;
using Microsoft.Win32;
using Xunit;

namespace ZenraDex.Tests
{
    public class RegisterTests
    {
        [Fact]
        public void RegisterWritesWordsAddinKeyForAllUsersAndUnregisterRemovesIt()
        {
            var name = ADXAddinModule.WordAddinsKey + "ZenraDex.AddinModule";
            AddinModule.AddinRegister(typeof(AddinModule));
            using (var key = Registry.LocalMachine.OpenSubKey(name))
            {
                // LoadBehavior 3 tells Office to load the add-in at startup.
                Assert.Equal(3, key.GetValue("LoadBehavior"));
                Assert.Equal("ZenraDex", key.GetValue("FriendlyName"));
                Assert.Equal(typeof(AddinModule).FullName, key.GetValue("Type"));
                Assert.Equal(typeof(AddinModule).Assembly.Location, key.GetValue("Assembly"));
            }

            AddinModule.AddinUnregister(typeof(AddinModule));
            Assert.Null(Registry.LocalMachine.OpenSubKey(name));
        }
    }
}
