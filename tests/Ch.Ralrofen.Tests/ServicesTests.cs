/*
 * Checks AssemblyServices on the library's own assembly: its strong-name signature and whether it
 * carries a given public key token. It also checks that FileServices returns an icon for a file
 * extension, and that InstanceChecker claims an id only once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.PortableExecutable;
using Ch.Ralrofen.DotNetLib;
using Xunit;

namespace Ch.Ralrofen.Tests
{
	public class ServicesTests
	{
		private readonly AssemblyServices services = new AssemblyServices();
		private readonly Assembly library = typeof(AssemblyServices).Assembly;

		[Fact]
		public void VerifySignatureAcceptsOnlyAnIntactSignedAssembly()
		{
			// The library's file verifies, and the unsigned test assembly does not.
			Assert.True(services.VerifySignature(library.Location));
			Assert.False(services.VerifySignature(typeof(ServicesTests).Assembly.Location));

			// one byte of the last section changed after signing
			string copy = Path.Combine(Directory.CreateTempSubdirectory().FullName, "changed.dll");
			byte[] image = File.ReadAllBytes(library.Location);
			using (PEReader reader = new PEReader(new MemoryStream(image)))
			{
				SectionHeader[] sections = reader.PEHeaders.SectionHeaders.ToArray();
				File.WriteAllBytes(copy, image);
				// The unchanged copy still verifies, so the later failure comes only from the
				// changed byte and not from the new path.
				Assert.True(services.VerifySignature(copy));
				// The section headers are read before the change; XOR with 1 flips the lowest bit
				// of the first raw byte of the last section.
				image[sections[sections.Length - 1].PointerToRawData] ^= 1;
			}
			File.WriteAllBytes(copy, image);
			Assert.False(services.VerifySignature(copy));

			// A file that is not an assembly makes the call return false, while a missing file
			// throws ArgumentException for path.
			File.WriteAllText(copy, "no assembly");
			Assert.False(services.VerifySignature(copy));
			Assert.Equal("path", Assert.Throws<ArgumentException>(() => services.VerifySignature(copy + ".missing")).ParamName);
		}

		[Fact]
		public void TheLibraryCarriesItsOwnKey()
		{
			Assert.True(services.IsRalrofenAssembly(library));
			Assert.False(services.IsRalrofenAssembly(typeof(object).Assembly));
			Assert.False(services.IsRalrofenAssembly(typeof(ServicesTests).Assembly));
			// The token is matched against the library and refused for the runtime's core
			// assembly.
			Assert.True(services.HasPublicKeyToken(library, Convert.FromHexString("323647d068660e27")));
			Assert.False(services.HasPublicKeyToken(typeof(object).Assembly, Convert.FromHexString("323647d068660e27")));
		}

		[Fact]
		public void GetIconGivesAnIconForAnExtension()
		{
			Icon icon = new FileServices().GetIcon(".txt");
			// The icon returned for .txt measures 32 by 32 pixels.
			Assert.Equal(new Size(32, 32), icon.Size);
		}

		[Fact]
		public void AnInstanceIdIsTakenOnce()
		{
			Guid id = Guid.NewGuid();
			// The first call claims the new id and returns false. The second call in the same
			// process finds the id taken and returns true.
			Assert.False(InstanceChecker.IsAnotherInstanceRunning(id));
			Assert.True(InstanceChecker.IsAnotherInstanceRunning(id));
		}
	}
}
