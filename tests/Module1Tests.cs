using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the 003_part helpers through Module1, over graphs built in the FDK stand-in.
    /// </summary>
    public class Module1Tests
    {
        const uint Doc = 1, Book = 200;

        static Module1Tests()
        {
            // FindAdjacentElementId: 10 has a 1623, 20 a 1626; 30 climbs through 31 to 32's 1626.
            Module1.F_ApiSetId(Doc, 10, 1623, 11);
            Module1.F_ApiSetId(Doc, 20, 1626, 21);
            Module1.F_ApiSetId(Doc, 30, 1622, 31);
            Module1.F_ApiSetId(Doc, 31, 1622, 32);
            Module1.F_ApiSetId(Doc, 32, 1626, 33);

            // ResolveComponentId: the book starts at 203; 202, 204 and 206 are of type 512.
            Module1.F_ApiSetId(0, Book, 491, 203);
            Module1.F_ApiSetId(Book, 201, 2324, 202);
            Module1.F_ApiSetId(Book, 203, 527, 204);
            Module1.F_ApiSetId(Book, 205, 2325, 206);
            Module1.F_ApiSetId(Book, 207, 2325, Book);
            foreach (uint id in new uint[] { 201, 203, 205, 207 })
            {
                Module1.F_ApiSetInt(Book, id, 2329, 1);
            }
            foreach (uint id in new uint[] { 202, 204, 206 })
            {
                Module1.F_ApiSetInt(Book, id, 2329, 512);
            }
        }

        [Fact]
        public void IsShiftJisCompatibleOnlyForAllDoubleByteText()
        {
            Assert.True(Module1.IsShiftJisCompatible("あい"));
            Assert.False(Module1.IsShiftJisCompatible("aあ"));
            Assert.False(Module1.IsShiftJisCompatible(""));
        }

        [Theory]
        [InlineData(10u, 0u, 11u)]  // the id in 1623
        [InlineData(10u, 11u, 0u)]  // 1623 equal to stopId
        [InlineData(20u, 0u, 21u)]  // the id in 1626
        [InlineData(30u, 0u, 33u)]  // climbs through 1622 to an ancestor's 1626
        [InlineData(30u, 32u, 0u)]  // an ancestor equal to stopId
        public void FindAdjacentElementId(uint elemId, uint stopId, uint expected)
        {
            Assert.Equal(expected, Module1.FindAdjacentElementId(Doc, elemId, stopId));
        }

        [Theory]
        [InlineData(0u, 0, 204u)]    // the book's 491, then on to the first of type 512
        [InlineData(201u, 1, 202u)]  // a 2324 child
        [InlineData(203u, 1, 204u)]  // 527 when 2324 gives nothing
        [InlineData(205u, 1, 206u)]  // 2325 when 527 gives nothing
        [InlineData(207u, 1, 0u)]    // the book itself
        public void ResolveComponentId(uint compId, int compType, uint expected)
        {
            Assert.Equal(expected, Module1.ResolveComponentId(Book, compId, compType));
        }

        [Fact]
        public void ResolveAssemblyFromAppDirectoryLoadsTheFileBesideIt()
        {
            var found = Module1.ResolveAssemblyFromAppDirectory(null, new ResolveEventArgs("DotNetLibrary, Version=99.0.0.0, Culture=neutral, PublicKeyToken=null"));
            var directory = Path.GetDirectoryName(typeof(Module1).Assembly.Location);

            Assert.Equal(Path.Combine(directory, "DotNetLibrary.dll"), found.Location);
            Assert.Null(Module1.ResolveAssemblyFromAppDirectory(null, new ResolveEventArgs("NoSuchAssembly")));
        }

        [Fact]
        public void FApiInitializeResolvesDotNetLibraryFromThePluginFolder()
        {
            // The host runs from a folder of its own, which the runtime probes; the plug-in's folder is the tests' folder.
            var hostFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.Copy(typeof(PluginHost).Assembly.Location, Path.Combine(hostFolder, "Tests.dll"));
            var domain = AppDomain.CreateDomain("host", null, new AppDomainSetup { ApplicationBase = hostFolder });
            try
            {
                var host = (PluginHost)domain.CreateInstanceAndUnwrap("Tests", typeof(PluginHost).FullName);

                Assert.False(host.LoadsDotNetLibrary());
                host.Start(typeof(Module1).Assembly.Location);
                Assert.True(host.LoadsDotNetLibrary());
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(hostFolder, true);
            }
        }

        /// <summary>
        /// Plays the host in another AppDomain: loads the plug-in from its path and starts it by name.
        /// </summary>
        public class PluginHost : MarshalByRefObject
        {
            public void Start(string plugin) =>
                Assembly.LoadFrom(plugin).GetType("Module1").GetMethod("F_ApiInitialize", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { 0 });

            public bool LoadsDotNetLibrary()
            {
                try
                {
                    return Assembly.Load("DotNetLibrary") != null;
                }
                catch (FileNotFoundException)
                {
                    return false;
                }
            }
        }

        [Fact]
        public unsafe void StrrchrFindsTheLastCharacterThroughTheCRuntime()
        {
            fixed (byte* text = Encoding.ASCII.GetBytes("a/b/c\0"))
            {
                Assert.Equal(3, Module1.strrchr((sbyte*)text, '/') - (sbyte*)text);
            }
        }
    }
}
