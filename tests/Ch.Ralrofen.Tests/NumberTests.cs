/*
 * Checks the library's number types. For each type the tests confirm that CreateValue or
 * GetChecksum yields the expected check digit, that a wrong digit or a malformed group is refused,
 * and how values compare. Refusals take two routes: the constructors and GetChecksum throw, with
 * the parameter names value, part or esr, while IsValid only returns false.
 */
using System;
using Ch.Ralrofen.DotNetLib;
using Xunit;

// ExceptionProvider.Creator and the PlugInManager events are static, so the tests run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ch.Ralrofen.Tests
{
	public class NumberTests
	{
		[Fact]
		public void Ahv11NumberAcceptsItsCheckDigitAndRefusesAnother()
		{
			// 1*5+2*4+3*3+4*2+5*7+6*6+7*5+8*4+1*3+1*2 = 173, 173 % 11 = 8, check digit 3
			Assert.Equal("123.45.678.113", Ahv11Number.CreateValue("123.45.678.11"));
			// ToString returns the number in the form it was stored.
			Assert.Equal("123.45.678.113", new Ahv11Number("123.45.678.113").ToString());

			ArgumentOutOfRangeException e = Assert.Throws<ArgumentOutOfRangeException>(() => new Ahv11Number("123.45.678.114"));
			Assert.Equal("value", e.ParamName);
			Assert.StartsWith("123.45.678.114 is not a valid AHV number.", e.Message);

			// ... + 1*3+3*2 = 177, 177 % 11 = 1: check digit 10, so no number has this prefix
			e = Assert.Throws<ArgumentOutOfRangeException>(() => Ahv11Number.CreateValue("123.45.678.13"));
			// CreateValue reports the parameter name part, not the constructor's name value.
			Assert.Equal("part", e.ParamName);
		}

		[Theory]
		[InlineData("099.45.678.11")]	// first group below 100
		[InlineData("123.45.978.11")]	// third group starts with 9
		[InlineData("123.45.694.11")]	// third group ends above 93
		[InlineData("123.45.678.19")]	// fourth group ends with 9
		[InlineData("123-45-678-11")]	// no dots
		public void Ahv11NumberRefusesABadGroup(string part)
		{
			Assert.Throws<ArgumentOutOfRangeException>(() => Ahv11Number.GetChecksum(part));
			// Appending a digit gives a candidate of full length, which IsValid rejects by
			// returning false instead of throwing.
			Assert.False(Ahv11Number.IsValid(part + "0"));
		}

		[Fact]
		public void Ahv13NumberUsesTheEanCheckDigit()
		{
			// The check digit follows the EAN rule over the twelve digits 123456789012, which
			// gives 8 as in the EAN test below; the dots are not counted.
			Assert.Equal("123.4567.8901.28", Ahv13Number.CreateValue("123.4567.8901.2"));
			Assert.True(new Ahv13Number("123.4567.8901.28") == "123.4567.8901.28");
			Assert.False(Ahv13Number.IsValid("123.4567.8901.27"));
			// A dash in place of the last dot makes IsValid return false.
			Assert.False(Ahv13Number.IsValid("123.4567.8901-28"));
			// A prefix that lacks its last dot is refused with an exception.
			Assert.Throws<ArgumentOutOfRangeException>(() => Ahv13Number.GetChecksum("123.4567.89012"));
			Assert.Throws<ArgumentOutOfRangeException>(() => new Ahv13Number("123.4567.8901.27"));
		}

		[Fact]
		public void EanNumberChecksItsThirteenthDigit()
		{
			// The weights 1 and 3 alternate from the left: 1+6+3+12+5+18+7+24+9+0+1+6 = 92, and 10
			// - 92 % 10 gives 8.
			Assert.Equal(8, EanNumber.GetChecksum("123456789012"));
			// a sum that is a multiple of ten gives 0, not 10
			Assert.Equal(0, EanNumber.GetChecksum("000000000000"));
			Assert.Equal(new EanNumber("1234567890128"), new EanNumber("1234567890128"));

			Assert.False(EanNumber.IsValid("1234567890127"));
			// Twelve digits without a check digit are not a valid number.
			Assert.False(EanNumber.IsValid("123456789012"));
			ArgumentOutOfRangeException e = Assert.Throws<ArgumentOutOfRangeException>(() => EanNumber.GetChecksum("12345678901x"));
			Assert.StartsWith("12345678901x is not a valid part of an EAN number.", e.Message);
			Assert.Throws<ArgumentOutOfRangeException>(() => new EanNumber(""));
		}

		[Fact]
		public void EsrNumberUsesTheRecursiveModulo10()
		{
			// The check digit of "12" is 1, and CreateValue appends it to give "121".
			Assert.Equal(1, EsrNumber.GetChecksum("12"));
			Assert.Equal("121", EsrNumber.CreateValue("12"));
			Assert.Equal("121", new EsrNumber("121").Value);

			Assert.False(EsrNumber.IsValid("122"));
			Assert.False(EsrNumber.IsValid("1a1"));
			// A letter makes GetChecksum throw FormatException, while IsValid, shown just above,
			// returns false.
			Assert.Throws<FormatException>(() => EsrNumber.GetChecksum("1a"));
			ArgumentOutOfRangeException e = Assert.Throws<ArgumentOutOfRangeException>(() => new EsrNumber("122"));
			Assert.Equal("esr", e.ParamName);
			// Two EsrNumbers made without a value are equal.
			Assert.True(new EsrNumber().Equals(new EsrNumber()));
		}

		[Fact]
		public void ZsrNumberComparesNarrowAndWideFormsAlike()
		{
			ZsrNumber narrow = new ZsrNumber("A123456");
			ZsrNumber wide = new ZsrNumber("A 1234.56");

			Assert.True(narrow == wide);
			Assert.True(narrow.Equals("A 1234.56"));
			// Equal numbers in narrow and wide form also share a hash code, so they behave alike
			// as dictionary keys.
			Assert.Equal(narrow.GetHashCode(), wide.GetHashCode());
			Assert.Equal("A123456", narrow.ToString());
			Assert.Equal("A 1234.56", wide.ToString());
			// ToString keeps the form the number was given in, and ToString(ZsrFormat.Wide)
			// converts to the wide form.
			Assert.Equal("A 1234.56", narrow.ToString(ZsrFormat.Wide));
			// A lowercase letter is not matched when comparing, and the constructor refuses it
			// with FormatException.
			Assert.False(narrow == "a123456");

			FormatException e = Assert.Throws<FormatException>(() => new ZsrNumber("a123456"));
			Assert.Equal("a123456 is not a valid ZSR number.", e.Message);
			Assert.Throws<ArgumentNullException>(() => new ZsrNumber(null));

			// A number made without a value is empty and equals only another empty one.
			Assert.Equal("", new ZsrNumber().ToString());
			Assert.True(new ZsrNumber().Equals(new ZsrNumber()));
			Assert.False(new ZsrNumber() == narrow);
		}
	}
}
