/*
 * Holds an ordered set of bits in a BitArray and adds parsing and printing of bit strings.
 * Instances come only from FromInt32, Parse or Clone, so bitarray is set before any other member
 * runs. Index 0 is the least significant bit: Parse reads the string from its right end and
 * ToString writes from the highest index down, so Parse("110").ToString() returns "110" again.
 * And, Or, Xor and Not change this field in place and then return a separate copy of the result.
 */
using System;
using System.Collections;
using System.Text;

namespace Ch.Ralrofen.DotNetLib
{
	public class BitField : IEnumerable, ICollection, ICloneable
	{
		#region Member
		private BitArray bitarray;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		private BitField()
		{ }
		#endregion

		#region Properties
		public int Length
		{
			get { return this.bitarray.Length; }
		}
		/// <summary>
		/// For a zero-length field both IsFalse and IsTrue return true, because neither loop finds
		/// a bit that disproves it.
		/// </summary>
		public bool IsFalse
		{
			get
			{
				for (int i = 0; i < this.bitarray.Length; i++)
				{
					if (this.bitarray[i])
						return false;
				}

				return true;
			}
		}
		public bool IsTrue
		{
			get
			{
				for (int i = 0; i < this.bitarray.Length; i++)
				{
					if (!this.bitarray[i])
						return false;
				}

				return true;
			}
		}
		#endregion

		#region Indexer
		public bool this[int index]
		{
			get
			{
				return this.bitarray[index];
			}
			set
			{
				this.bitarray[index] = value;
			}
		}
		#endregion

		#region Factory
		public static BitField FromInt32(int initvalue)
		{
			BitField field = new BitField();
			// A BitArray built from one int has 32 bits with bit 0 the lowest, so FromInt32(5)
			// sets indexes 0 and 2 and prints as 29 zeros followed by "101".
			field.bitarray = new BitArray(new int[] { initvalue });

			return field;
		}
		public static BitField Parse(string text)
		{
			BitField field = new BitField();
			field.bitarray = new BitArray(text.Length);

			for (int i = 0; i < text.Length; i++)
			{
				// Character i counted from the right goes to index i: for "110", i = 0 reads '0'
				// and i = 1 and 2 read '1'. Any other character, a space included, throws, and an
				// empty string gives an empty field.
				string digit = text.Substring((text.Length - 1) - i, 1);
				if (digit == "1")
				{
					field.bitarray[i] = true;
				}
				else if (digit == "0")
				{
					field.bitarray[i] = false;
				}
				else
					throw ExceptionProvider.GetException(ExceptionCreator.NoBooleanFormat);
			}

			return field;
		}
		#endregion

		#region to the BitArray redirected Methods
		public BitField And(BitField value)
		{
			// BitArray.And throws unless both arrays have the same length; value itself is left
			// unchanged and only this field takes the result.
			this.bitarray.And(value.bitarray);

			return (BitField)this.Clone();
		}
		public void CopyTo(System.Array array, int index)
		{
			this.bitarray.CopyTo(array, index);
		}
		public bool Equals(BitField field)
		{
			// Compares the lengths first and then each bit in turn; field must not be null.
			if (field.Length != this.bitarray.Length)
				return false;

			for (int i = 0; i < this.bitarray.Length; i++)
			{
				if (field.bitarray[i] != this.bitarray[i])
					return false;
			}

			return true;
		}
		/// <summary>
		/// Get the value at position <paramref name="index"/>.
		/// </summary>
		/// <param name="index">Position.</param>
		/// <returns>The value at position <paramref name="index"/>.</returns>
		public bool Get(int index)
		{
			return this.bitarray.Get(index);
		}
		public BitField Not()
		{
			this.bitarray.Not();

			return (BitField)this.Clone();
		}
		public BitField Or(BitField value)
		{
			this.bitarray.Or(value.bitarray);

			return (BitField)this.Clone();
		}
		/// <summary>
		/// Set a value at position <paramref name="index"/> to <paramref name="value"/>.
		/// </summary>
		/// <param name="index">Position.</param>
		/// <param name="value">New value.</param>
		public void Set(int index, bool value)
		{
			this.bitarray.Set(index, value);
		}
		/// <summary>
		/// Set all positions to <paramref name="value"/>.
		/// </summary>
		/// <param name="value">New value.</param>
		public void SetAll(bool value)
		{
			this.bitarray.SetAll(value);
		}
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(this.bitarray.Length);

			for (int i = this.bitarray.Length - 1; i >= 0; i--)
			{
				builder.Append(this.bitarray[i] == true ? '1' : '0');
			}

			return builder.ToString();
		}
		public BitField Xor(BitField value)
		{
			this.bitarray.Xor(value.bitarray);

			return (BitField)this.Clone();
		}
		#endregion

		#region to the BitArray Redirected Peroperties
		public bool IsSynchronized
		{
			get { return this.bitarray.IsSynchronized; }
		}
		public int Count
		{
			get { return this.bitarray.Count; }
		}
		public object SyncRoot
		{
			get { return this.bitarray.SyncRoot; }
		}
		#endregion

		#region IEnumerable Member
		/// <summary>
		/// Yields the bits by ascending index, which is the reverse of the order ToString prints
		/// them in.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.bitarray.GetEnumerator();
		}
		#endregion

		#region ICloneable Member
		public object Clone()
		{
			BitField field = new BitField();

			// The BitArray is copied, so later changes to either field do not reach the other.
			field.bitarray = (BitArray)this.bitarray.Clone();

			return field;
		}
		#endregion
	}
}
