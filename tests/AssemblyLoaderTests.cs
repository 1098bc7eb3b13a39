/*
 * Emits two small assemblies into a fresh temp folder, Plugin with a type deriving from one in
 * Dep, then loads Plugin through the loader. The tests check the resulting load context, that Dep
 * resolves from the same folder, and that missing files raise FileNotFoundException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Loader;
using Xunit;

namespace brirelio.Next.Reflection.Tests
{
    public class AssemblyLoaderTests
    {
        static string MakeFolder()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // Dep is saved first because its returned type becomes Plugin's base, so Plugin.dll
            // references Dep.
            Save(dir, "Plugin", Save(dir, "Dep", typeof(object)));
            return dir;
        }

        // Saves name.dll holding public type name : parent.
        static Type Save(string dir, string name, Type parent)
        {
            var builder = new PersistedAssemblyBuilder(new AssemblyName(name), typeof(object).Assembly);
            var type = builder.DefineDynamicModule(name).DefineType(name, TypeAttributes.Public, parent);
            type.CreateType();
            builder.Save(Path.Combine(dir, name + ".dll"));
            return type;
        }

        [Fact]
        public void LoadsLibraryAndItsDependencyFromTheFolder()
        {
            var dir = MakeFolder();
            var plugin = new AssemblyLoader(dir).Load("Plugin.dll");
            var context = AssemblyLoadContext.GetLoadContext(plugin)!;
            Assert.Equal("Plugin.dll", context.Name);
            Assert.False(context.IsCollectible);
            // Resolving the base type forces Dep to load, and its location shows it came from the
            // same folder.
            Assert.Equal(Path.Combine(dir, "Dep.dll"), plugin.GetType("Plugin")!.BaseType!.Assembly.Location);
        }

        [Fact]
        public void MissingLibraryOrDependencyThrowsFileNotFound()
        {
            var dir = MakeFolder();
            Assert.Throws<FileNotFoundException>(() => new AssemblyLoader(dir).Load("None.dll"));
            File.Delete(Path.Combine(dir, "Dep.dll"));
            // Loading Plugin still succeeds without Dep, and the missing reference only surfaces
            // once its types are resolved.
            var plugin = new AssemblyLoader(dir).Load("Plugin.dll");
            Assert.Throws<FileNotFoundException>(() => plugin.GetExportedTypes());
        }
    }
}
