/*
 * Loads a DLL from a base folder into its own load context, and resolves that DLL's dependencies
 * from the same folder.
 */
using System.Reflection;
using System.IO;
using System.Runtime.Loader;

namespace brirelio.Next.Reflection
{
    public class AssemblyLoader
    {
        string _basePath;
        AssemblyLoadContext _context;

        public AssemblyLoader(string basePath) => _basePath = basePath;

        public Assembly Load(string dllFileName)
        {
            // Each call replaces the field with a new, non-collectible context named after the
            // file.
            _context = new AssemblyLoadContext(dllFileName, false);
            _context.Resolving += (AssemblyLoadContext context, AssemblyName assemblyName) =>
            {
                // A dependency named Foo.Core is looked up as basePath/Foo.Core.dll.
                var filePath = Path.Combine(_basePath, assemblyName.Name! + ".dll");
                if (!File.Exists(filePath)) //检查是否依赖文件是否已经存在
                    throw new FileNotFoundException($"依赖文件不存在：{filePath}");
                return context.LoadFromAssemblyPath(filePath);
            };

            string path = Path.Combine(_basePath, dllFileName);
            if (!File.Exists(path))//检查是否依赖文件是否已经存在
                throw new FileNotFoundException($"动态库 {dllFileName} 不存在：{path}");

            // LoadFromAssemblyPath needs a rooted path, so basePath should be absolute.
            return _context.LoadFromAssemblyPath(path);
        }
    }
}
