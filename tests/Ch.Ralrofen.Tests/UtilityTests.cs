/*
 * Checks the library's smaller tools. BitField parsing and printing, its logic operations and its
 * equality are tested, along with HexEncoder's escaping and DirectoryServices walking folders down
 * to a given depth.
 */
using System;
using System.IO;
using System.Linq;
using Ch.Ralrofen.DotNetLib;
using Xunit;

namespace Ch.Ralrofen.Tests
{
	public class UtilityTests
	{
		[Fact]
		public void BitFieldParsesAndPrintsTheSameBits()
		{
			Assert.Equal("0110", BitField.Parse("0110").ToString());
			// String interpolation uses ToString, so it prints the same bits.
			Assert.Equal("bits 0110", $"bits {BitField.Parse("0110")}");
			// Bit 0 is the rightmost character, so index 1 of "10" is the 1.
			Assert.True(BitField.Parse("10")[1]);
			// FromInt32 always gives 32 bits: 5 is 29 zeros followed by 101.
			Assert.Equal(new string('0', 29) + "101", BitField.FromInt32(5).ToString());
			Assert.Throws<FormatException>(() => BitField.Parse("012"));
		}

		[Fact]
		public void BitFieldOperationsChangeTheFieldInPlace()
		{
			BitField field = BitField.Parse("1100");
			// And changes the field itself: 1100 AND 1010 leaves 1000, and Or and Xor then build
			// on that result.
			Assert.Equal("1000", field.And(BitField.Parse("1010")).ToString());
			Assert.Equal("1001", field.Or(BitField.Parse("0001")).ToString());
			Assert.Equal("0011", field.Xor(BitField.Parse("1010")).ToString());
			BitField copy = field.Not();
			// Not inverts field in place, 0011 becoming 1100. The object it returns is separate
			// from field, so setting its bit 0 leaves field's rightmost bit at 0.
			Assert.Equal("1100", field.ToString());
			copy.Set(0, true);
			Assert.False(field[0]);
			// IsFalse holds when no bit is set.
			Assert.True(BitField.Parse("00").IsFalse);
			// Fields of different lengths are not equal, even when they hold the same value.
			Assert.False(BitField.Parse("01").Equals(BitField.Parse("1")));
		}

		[Fact]
		public void HexEncoderEscapesAllButLettersAndDigits()
		{
			HexEncoder encoder = new HexEncoder();
			// Each character other than a letter or digit becomes % and two uppercase hex digits:
			// a space is %20, / is %2F and U+00C4 is %C4.
			Assert.Equal("a%20b%2F%C4", encoder.Encode("a b/\u00c4"));
			Assert.Equal("a b/\u00c4", encoder.Decode("a%20b%2F%C4"));
			// Decoding leaves unescaped characters as they are.
			Assert.Equal("xy", encoder.Decode("x%79"));
			Assert.Null(encoder.Encode(null));
			// A character above U+00FF has no two-digit code, so it is refused.
			Assert.Throws<ArgumentOutOfRangeException>(() => encoder.Encode('\u0100'));
		}

		[Fact]
		public void DirectoryServicesWalksDownToTheDepth()
		{
			DirectoryInfo root = Directory.CreateTempSubdirectory();
			Directory.CreateDirectory(Path.Combine(root.FullName, "a", "b", "c"));
			Directory.CreateDirectory(Path.Combine(root.FullName, "d"));
			DirectoryServices services = new DirectoryServices();
			Func<int, string[]> names = depth => services.GetSubdirectoryNames(root.FullName, depth)
				.Select(n => Path.GetRelativePath(root.FullName, n)).OrderBy(n => n).ToArray();

			// Depth 0 lists nothing, and depth 1 lists only the direct children.
			Assert.Empty(names(0));
			Assert.Equal(new[] { "a", "d" }, names(1));
			// GetSubdirectories without a depth goes down to every level.
			Assert.Equal(new[] { "a", "a/b", "a/b/c", "d" }, services.GetSubdirectories(root).Select(d => Path.GetRelativePath(root.FullName, d.FullName)).OrderBy(n => n));
			Assert.Equal("depth", Assert.Throws<ArgumentOutOfRangeException>(() => services.GetSubdirectoryNames(root.FullName, -1)).ParamName);
			// A root that does not exist throws ArgumentException.
			Assert.Throws<ArgumentException>(() => services.GetSubdirectoryNames(Path.Combine(root.FullName, "x")));
		}
	}
}
