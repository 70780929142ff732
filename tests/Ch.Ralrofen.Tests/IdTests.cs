/*
 * Checks that StringID and NamedStringID take each value once. A value given to the constructor
 * cannot be set again. An object built empty can have Value and Name set one time each, and after
 * that the setters throw NotSupportedException. Equality goes by value, an empty id is refused and
 * a null name is refused.
 */
using System;
using Ch.Ralrofen.DotNetLib;
using Xunit;

namespace Ch.Ralrofen.Tests
{
	public class IdTests
	{
		/// <summary>
		/// This subclass gives the tests both constructors of NamedStringID.
		/// </summary>
		private class NamedID : NamedStringID
		{
			public NamedID() {}
			public NamedID(string id, string name) : base(id, name) {}
		}

		[Fact]
		public void StringIDIsSetOnce()
		{
			StringID id = new StringID("a");
			Assert.True(id == new StringID("a"));
			// Equals also accepts a plain string that holds the same value.
			Assert.True(id.Equals("a"));
			Assert.Throws<NotSupportedException>(() => id.Value = "b");
			Assert.Throws<ArgumentOutOfRangeException>(() => new StringID(""));
		}

		[Fact]
		public void NamedStringIDIsSetOnce()
		{
			NamedID made = new NamedID("a", "name");
			Assert.Throws<NotSupportedException>(() => made.Name = "other");
			Assert.Throws<NotSupportedException>(() => made.Value = "b");
			Assert.Throws<ArgumentNullException>(() => new NamedID("a", null));

			// filled as by deserialization, each value once
			NamedID filled = new NamedID();
			// The parameterless constructor leaves both values unset, so the first set of each one
			// succeeds.
			filled.Value = "a";
			filled.Name = "name";
			Assert.Equal("name", filled.Name);
			Assert.Throws<NotSupportedException>(() => filled.Value = "b");
		}
	}
}
