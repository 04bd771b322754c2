/*
 * Compiles a one-class assembly at run time and checks that it can be loaded through Package,
 * either from a zip registered in Package.SearchPackages or from a folder added to
 * Package.SearchPath.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using Ionic.Zip;
using Microsoft.CSharp;
using Xunit;

namespace Ignition.Tests
{
	public class PackageTests
	{
		// Compiles a class Packed.Greeter into folder/name.dll.
		static string Compile(string folder, string name)
		{
			Directory.CreateDirectory(folder);
			var output = Path.Combine(folder, name + ".dll");
			using (var provider = new CSharpCodeProvider())
			{
				var result = provider.CompileAssemblyFromSource(
					new CompilerParameters { OutputAssembly = output },
					"namespace Packed { public class Greeter { public override string ToString() { return \"" + name + "\"; } } }");
				Assert.False(result.Errors.HasErrors);
			}
			return output;
		}

		[Fact]
		public void ResolvesFromPackage()
		{
			// Fresh GUID names keep runs and the two tests from colliding in the temp folder.
			var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			var zipName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
			using (var zip = new ZipFile())
			{
				zip.AddFile(Compile(folder, "PackedGreeter"), "");
				zip.Save(zipName);
			}
			// Deleting the build folder leaves the zip as the only copy.
			Directory.Delete(folder, true);
			try
			{
				// Unresolvable before registration, so the later success must come from the
				// package.
				Assert.Null(Type.GetType("Packed.Greeter, PackedGreeter"));
				using (var package = new Package(zipName))
				{
					Package.SearchPackages.AddLast(package);
					var type = Type.GetType("Packed.Greeter, PackedGreeter");
					Assert.Equal("PackedGreeter", Activator.CreateInstance(type).ToString());
				}
				// Disposing the package is expected to remove it from SearchPackages.
				Assert.Empty(Package.SearchPackages);
			}
			finally
			{
				File.Delete(zipName);
			}
		}

		[Fact]
		public void ResolvesFromSearchPath()
		{
			var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Compile(folder, "PathGreeter");
			Package.SearchPath.AddLast(folder);
			try
			{
				var assembly = Assembly.Load("PathGreeter");
				Assert.Equal("PathGreeter", assembly.CreateInstance("Packed.Greeter").ToString());
			}
			finally
			{
				Package.SearchPath.Remove(folder);
			}
		}
	}
}
