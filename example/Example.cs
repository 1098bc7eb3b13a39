/*
 * Loads library args[1] from folder args[0], printing each exported type's base type.
 */
#:project ../src/AssemblyLoader.csproj
using brirelio.Next.Reflection;

var assembly = new AssemblyLoader(Path.GetFullPath(args[0])).Load(args[1]);
foreach (var type in assembly.GetExportedTypes())
    Console.WriteLine($"{type} : {type.BaseType}");
