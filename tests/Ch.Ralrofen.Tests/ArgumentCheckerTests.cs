/*
 * Runs the library's ArgumentChecker and the exception machinery behind it. Each check is called
 * with a value it must refuse, and the test asserts the exception type, the parameter name passed
 * in and, in places, the start of the message. A second set of calls passes values that the checks
 * must let through. One test replaces the static ExceptionProvider.Creator and restores it in a
 * finally block, because every test in the run shares that property. The last test reads formatted
 * messages directly through a ResourceManager over the library's resources.
 */
using System;
using System.Collections;
using System.IO;
using System.Resources;
using Ch.Ralrofen.DotNetLib;
using Xunit;

namespace Ch.Ralrofen.Tests
{
	public class ArgumentCheckerTests
	{
		/// <summary>
		/// xUnit makes a new class instance for each test, so each test gets its own checker.
		/// </summary>
		private readonly ArgumentChecker checker = new ArgumentChecker();

		/// <summary>
		/// The flags are 1, 2 and 4, so every sum up to 7 is a combination of defined flags and 8
		/// is not.
		/// </summary>
		[Flags]
		private enum Rights { None = 0, Read = 1, Write = 2, Delete = 4 }

		[Fact]
		public void CheckNotNullThrowsWithTheShippedMessage()
		{
			ArgumentNullException e = Assert.Throws<ArgumentNullException>(() => checker.CheckNotNull(null, "x"));
			Assert.Equal("x", e.ParamName);
			// StartsWith is used rather than Equal because ArgumentNullException appends the
			// parameter name to its message.
			Assert.StartsWith("The argument x must not be null.", e.Message);
		}

		[Fact]
		public void EachCheckThrowsItsTypeWithTheParameterName()
		{
			Assert.Equal("s", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckStringNotEmpty("", "s")).ParamName);
			Assert.IsType<ArgumentNullException>(Record.Exception(() => checker.CheckStringNotNullOrEmpty(null, "s")));
			Assert.Equal("t", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckType("text", typeof(int), "t")).ParamName);
			// Null is refused against a value type such as int, while the next test shows that
			// null passes against string.
			Assert.Equal("t", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckType(null, typeof(int), "t")).ParamName);
			Assert.Equal("f", Assert.Throws<ArgumentException>(() => checker.CheckFileExists("/no/such/file", "f")).ParamName);
			Assert.Equal("d", Assert.Throws<ArgumentException>(() => checker.CheckDirectoryExists("/no/such/dir", "d")).ParamName);
			Assert.Equal("c", Assert.Throws<ArgumentException>(() => checker.CheckCollectionNotEmpty(new ArrayList(), "c")).ParamName);
			// 8 is neither a Rights value nor a sum of Rights values.
			Assert.Equal("e", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckEnumDefined((Rights)8, typeof(Rights), "e")).ParamName);
			Assert.Equal("v", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckNotLower(1, 2, "v")).ParamName);
			// A null value counts as lower than the bound 2.
			Assert.Equal("v", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckNotLower(null, 2, "v")).ParamName);
			Assert.Equal("v", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckNotGreater(3, 2, "v")).ParamName);
			Assert.Equal("v", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckNotEqual(2, 2, "v")).ParamName);
			// Two nulls count as equal, so they are refused.
			Assert.Equal("v", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckNotEqual(null, null, "v")).ParamName);
			Assert.Equal("i", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckInterface(typeof(string), "i")).ParamName);
			Assert.Equal("i", Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckNotInterface(typeof(IComparable), "i")).ParamName);

			ArgumentException e = Assert.Throws<ArgumentException>(() => checker.CheckDirectoryExists("/no/such/dir", "d"));
			// The refused path is written into the message.
			Assert.StartsWith("The directory /no/such/dir does not exist.", e.Message);
		}

		[Fact]
		public void ChecksPassWhatTheyAllow()
		{
			// A single space is not empty, because only a zero-length string is refused.
			checker.CheckStringNotEmpty(" ", "s");
			checker.CheckType("text", typeof(object), "t");
			checker.CheckType(null, typeof(string), "t");
			checker.CheckNotLower(2, 2, "v");
			// A null value against a null bound is not lower, so it passes.
			checker.CheckNotLower(null, null, "v");
			checker.CheckNotGreater(null, 2, "v");
			// The int 1 and the long 1 are not taken as equal here, so the check lets them
			// through.
			checker.CheckNotEqual(1, 1L, "v");
			// Read | Delete is 5, a combination of defined flags; None is 0, which is defined
			// itself.
			checker.CheckEnumDefined(Rights.Read | Rights.Delete, typeof(Rights), "e");
			checker.CheckEnumDefined(Rights.None, typeof(Rights), "e");
		}

		[Fact]
		public void CheckEnumDefinedTakesCombinationsOnlyOfFlags()
		{
			// 9 is Read plus the undefined bit 8, so it is refused. DayOfWeek carries no Flags
			// attribute and defines only 0 to 6, so 7 is refused.
			Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckEnumDefined((Rights)9, typeof(Rights), "e"));
			Assert.Throws<ArgumentOutOfRangeException>(() => checker.CheckEnumDefined((DayOfWeek)7, typeof(DayOfWeek), "e"));
		}

		[Fact]
		public void CheckDirectoryExistsAndWritableWritesAProbe()
		{
			string directory = Directory.CreateTempSubdirectory().FullName;
			checker.CheckDirectoryExistsAndWritable(directory, "d");
			// The directory is still empty afterwards, which shows that the probe file written by
			// the check is removed again.
			Assert.Empty(Directory.GetFiles(directory));

			// no file can be made in /proc, not even by root
			ArgumentException e = Assert.Throws<ArgumentException>(() => checker.CheckDirectoryExistsAndWritable("/proc", "d"));
			Assert.Equal("d", e.ParamName);
			Assert.StartsWith("The directory /proc is not writable.", e.Message);
		}

		/// <summary>
		/// The creator returns an InvalidOperationException whose message is only the resource's
		/// Value, so a test can see which creator made an exception.
		/// </summary>
		private class MarkingCreator : ExceptionCreator
		{
			public override Exception CreateException(StringResource sr, params object[] args)
			{
				return new InvalidOperationException(sr.Value);
			}
		}

		[Fact]
		public void AReplacedCreatorMakesTheExceptions()
		{
			ExceptionCreator original = ExceptionProvider.Creator;
			try
			{
				ExceptionProvider.Creator = new MarkingCreator();
				InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => new EanNumber("1"));
				// The message is the resource name itself, which proves that the replaced creator
				// built the exception thrown for the refused EAN "1".
				Assert.Equal("Exception_InvalidEan", e.Message);
			}
			finally
			{
				// The original creator is restored even when an assertion fails, so later tests
				// get the library's real exceptions.
				ExceptionProvider.Creator = original;
			}
			// The null assignment is tried after the restore, so ArgumentNullException is thrown
			// and the original creator stays in place.
			Assert.Throws<ArgumentNullException>(() => ExceptionProvider.Creator = null);
		}

		[Fact]
		public void GetFormattedStringPutsTheArgumentsAfterTheLineBreak()
		{
			ResourceManager rm = new ResourceManager("Ch.Ralrofen.DotNetLib.Resources", typeof(ArgumentChecker).Assembly);

			// The result shows that the first argument, "a", fills the bound and the second, "b",
			// fills the argument name.
			Assert.Equal("The argument b must not be lower than a.", new StringResource("Exception_ValueLower").GetFormattedString(rm, "a", "b"));

			// An unknown resource key gives an ApplicationException that names the key, and a null
			// manager gives an ArgumentNullException.
			ApplicationException e = Assert.Throws<ApplicationException>(() => new StringResource("Missing").GetFormattedString(rm));
			Assert.Equal("The resource Missing is not defined.", e.Message);
			Assert.Throws<ArgumentNullException>(() => new StringResource("Missing").GetFormattedString(null));
		}
	}
}
