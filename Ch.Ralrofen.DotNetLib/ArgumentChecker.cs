using System;
using System.Collections;
using System.Resources;
using System.Reflection;
using System.IO;

namespace Ch.Ralrofen.DotNetLib
{
	/// <summary>
	/// This class is used to check the prerequisites before doing the actual work.
	/// </summary>
	public class ArgumentChecker
	{
		/// <summary>
		/// Checks that an object is not null and the actual string representation is not empty.
		/// </summary>
		/// <param name="argument">Object to be checked.</param>
		/// <param name="argumentName">Name of the object to be used for the exception.</param>
		public void CheckStringNotNullOrEmpty(string argument, string argumentName)
		{
			// Null is checked first so that a null string yields the ObjectNull exception rather
			// than passing the empty-string test.
			CheckNotNull(argument, argumentName);
			CheckStringNotEmpty(argument, argumentName);
		}

		/// <summary>
		/// Checks that an object is not null.
		/// </summary>
		/// <param name="argument">Object to be checked.</param>
		/// <param name="argumentName">Name of the object to be used for the exception.</param>
		public void CheckNotNull(object argument, string argumentName)
		{
			if(argument == null)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.ObjectNull, argumentName);
			}
		}

		/// <summary>
		/// Checks that the actual string representation of an object is not empty.
		/// </summary>
		/// <param name="argument">Object to be checked.</param>
		/// <param name="argumentName">Name of the object to be used for the exception.</param>
		public void CheckStringNotEmpty(string argument, string argumentName)
		{
			// Only an exact empty string fails; whitespace such as " " passes, and null passes
			// because null does not equal String.Empty.
			if(argument == String.Empty)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.StringEmpty, argumentName);
			}
		}

		/// <summary>
		/// Checks that an object either is of the specified type or a subclass of that type.
		/// </summary>
		/// <param name="argument">Object to be checked.</param>
		/// <param name="type">Type the object should have or be a subclass of.</param>
		/// <param name="argumentName">Name of the object to be used for the exception.</param>
		public void CheckType(object argument, Type type, string argumentName)
		{
			// A null argument is accepted for any reference type, since null can be assigned to
			// it; only a value type rejects null.
			if(argument == null)
			{
				if(type.IsValueType)
				{
					throw ExceptionProvider.GetException(ExceptionCreator.WrongType, type, argumentName);
				}

				return;
			}

			// An exact type match or a class derived from the type passes; an interface type never
			// matches here, because IsSubclassOf does not report interfaces a class implements.
			if(argument.GetType() != type && 
				!argument.GetType().IsSubclassOf(type))
			{
				throw ExceptionProvider.GetException(ExceptionCreator.WrongType, type, argumentName);
			}
		}

		/// <summary>
		/// Checks whether the file exists.
		/// </summary>
		/// <param name="argument">Path to the file.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckFileExists(string argument, string argumentName)
		{ 
			// Without this, File.Exists would just return false for null and the caller would get
			// FileNotFound instead of ObjectNull.
			CheckNotNull(argument, argumentName);

			if(!File.Exists(argument))
			{
				throw ExceptionProvider.GetException(ExceptionCreator.FileNotFound, argument, argumentName);
			}
		}

		/// <summary>
		/// Checks wether the directory exists.
		/// </summary>
		/// <param name="argument">Path to the file.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckDirectoryExists(string argument, string argumentName)
		{ 
			CheckNotNull(argument, argumentName);

			if(!Directory.Exists(argument))
			{
				throw ExceptionProvider.GetException(ExceptionCreator.DirectoryNotFound, argument, argumentName);					
			}
		}

		/// <summary>
		/// Checks whether the directory exists and is writable.
		/// </summary>
		/// <param name="argument">Path to the file.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckDirectoryExistsAndWritable(string argument, string argumentName)
		{
			//Check directory exists
			CheckDirectoryExists(argument, argumentName);

			//Check directory is writeable
			try
			{
				// A new GUID for each call keeps the probe file from overwriting an existing file
				// in the directory.
				string filename = String.Format("{0}.tmp", Guid.NewGuid());
				string path = Path.Combine(argument, filename);

				// Writing a real byte tests write permission directly; a failure to open, write or
				// delete ends up in one of the two catch blocks below.
				Stream stream = File.OpenWrite(path);
				stream.WriteByte(0x41); //Write "A"
				stream.Close();

				File.Delete(path);
			}
			catch (IOException)
			{
				// IOException and UnauthorizedAccessException both mean the directory cannot be
				// written, so they produce the same exception.
				throw ExceptionProvider.GetException(ExceptionCreator.DirectoryNotWritable, argument, argumentName);
			}
			catch(UnauthorizedAccessException)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.DirectoryNotWritable, argument, argumentName);
			}
		}

		/// <summary>
		/// Checks whether a collection is not empty.
		/// </summary>
		/// <param name="argument">Collection to be checked.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckCollectionNotEmpty(ICollection argument, string argumentName)
		{
			CheckNotNull(argument, argumentName);

			// An empty collection fails only after the null check, so a null collection reports
			// ObjectNull.
			if(argument.Count == 0)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.CollectionEmpty, argumentName);
			}		
		}

		/// <summary>
		/// Checks whether an enum is defined.
		/// </summary>
		/// <param name="argument">Enum to be checked.</param>
		/// <param name="type">Type of the enum that should be checked against.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckEnumDefined(Enum argument, Type type, string argumentName)
		{
			//No-Flag enum defined
			if( !Enum.IsDefined(type, argument) && 			
				!IsFlaggedValueDefined(type, argument) )
			{
				// The value is accepted if it is one declared member, or, for a [Flags] enum, a
				// combination of declared members.
				throw ExceptionProvider.GetException(ExceptionCreator.EnumNotDefined, type, argumentName);
			}		
		}

		/// <summary>
		/// Checks whether an object more or equal than another object of the same type.
		/// </summary>
		/// <param name="argument">Object to be checked.</param>
		/// <param name="compare">Object to compare against.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckNotLower(IComparable argument, IComparable compare, string argumentName)
		{
			// Two nulls are treated as equal, so the check passes; a null argument against a
			// non-null bound counts as lower.
			if(argument == null)
			{
				if(compare == null)
				{
					return;
				}
				else
				{
					throw ExceptionProvider.GetException(ExceptionCreator.ValueLower, compare, argumentName);
				}
			}

			// CompareTo expects compare to have the same runtime type as argument; comparing, for
			// example, an int with a long throws ArgumentException.
			if(argument.CompareTo(compare) < 0)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.ValueLower, compare, argumentName);
			}		
		}

		/// <summary>
		/// Checks whether an object is not greater than another object of the same type.
		/// </summary>
		/// <param name="argument">Object to be checked.</param>
		/// <param name="compare">Object to compare against.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckNotGreater(IComparable argument, IComparable compare, string argumentName)
		{
			// A null argument is never treated as greater, whatever compare is.
			if(argument == null)
			{
				return;
			}

			if(argument.CompareTo(compare) > 0)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.ValueGreater, compare, argumentName);
			}		
		}
		
		/// <summary>
		/// Checks whether an object is not equal to another object.
		/// </summary>
		/// <param name="argument">Object to be checked.</param>
		/// <param name="compare">Object to compare against.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckNotEqual(Object argument, Object compare, string argumentName)
		{
			// Two nulls count as equal and throw; a null argument against a non-null value counts
			// as different and passes.
			if(argument == null)
			{
				if(compare == null)
				{
					throw ExceptionProvider.GetException(ExceptionCreator.ValueEqual, compare, argumentName);
				}
				else
				{
					return;
				}
			}

			// This uses the argument's own Equals, so boxed values of different types are not
			// equal, for example 1 and 1L.
			if(argument.Equals(compare))
			{
				throw ExceptionProvider.GetException(ExceptionCreator.ValueEqual, compare, argumentName);
			}		
		}
		
		/// <summary>
		/// Checkst whether a given type is not an interface.
		/// </summary>
		/// <param name="argument">Type to be checked.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckNotInterface(Type argument, string argumentName)
		{
			if(argument.IsInterface)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.IsInterface, argumentName);
			}
		}

		/// <summary>
		/// Checks whether a given type is an interface.
		/// </summary>
		/// <param name="argument">Type to be checked.</param>
		/// <param name="argumentName">Name of the argument to be used for exceptions.</param>
		public void CheckInterface(Type argument, string argumentName)
		{
			if(!argument.IsInterface)
			{
				throw ExceptionProvider.GetException(ExceptionCreator.IsNotInterface, argumentName);
			}
		}

		#region Helper Methods
		/// <summary>
		/// Returns true only if the value can be built entirely from declared members of a [Flags]
		/// enum. Example: declared 1, 2 and 4 with value 6 gives 6 &amp; 2 == 2, leaving 4, then 4
		/// &amp; 4 == 4, leaving 0, so true. With value 8, no member matches and the method returns
		/// false.
		/// </summary>
		private bool IsFlaggedValueDefined(Type type, Enum val)
		{	
			//does the enum declare a flags attribute?
			object[] attributes = type.GetCustomAttributes(typeof(FlagsAttribute), true);
			
			// Without FlagsAttribute, combinations are not valid values, so only Enum.IsDefined
			// decides.
			if(attributes.Length == 0)
			{
				//no it doesn't
				return false;
			}
			
			//get the underlying type value of the value provided
			BitField bfValue = BitField.FromInt32( Convert.ToInt32(val) );
			
			//get all values of the enum
			Array values = Enum.GetValues(type);
			
			//check each enum value
			foreach(int iValue in values)
			{
				// Each member is taken as an int, so enums whose underlying type does not fit into
				// int cannot be checked here.
				BitField bfValueCurrent = BitField.FromInt32(iValue);
				
				//check if current enum value is part of the provided parameter
				BitField bfResult = (BitField)bfValue.Clone();
				// The AND result equals the member only when every bit of the member is set in the
				// value.
				bfResult.And(bfValueCurrent);

				// A member with value 0 always matches here, and removing it changes nothing.
				bool bIsPart = bfResult.Equals(bfValueCurrent);

				// Removing matched bits with XOR means members that overlap are not counted twice;
				// a later member that shares bits already removed no longer matches.
				if(bIsPart)
				{
					//remove current enum value from provided parameter value
					bfValue.Xor(bfValueCurrent);
				}
			}

			//check if anything is remaining of the provided parameter value
			return bfValue.IsFalse;
		}
		#endregion
	}
}
