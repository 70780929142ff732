using System;
using System.Resources;
using System.Reflection;

using static Ch.Ralrofen.DotNetLib.PlugInManager;

namespace Ch.Ralrofen.DotNetLib
{
	/// <summary>
	/// This class is used to create exceptions used by the <see cref="ExceptionProvider"/>.
	/// In most cases it is sufficient to use the default one, but it's possible to extend it to
	/// create your own exceptions.
	/// </summary>
	public class ExceptionCreator
	{
		/// <summary>
		/// Creates an <see cref="Exception"/> for a given string resource, optionally with additional formating information.
		/// </summary>
		/// <param name="sr">String resource that contains the predefined message.</param>
		/// <param name="args">Formatting data</param>
		/// <returns><see cref="Exception"/>-Object</returns>
		public virtual Exception CreateException(StringResource sr, params Object[] args)
		{			
			// Callers must check sr for null before ExceptionProvider is used for anything else.
			ArgumentChecker ac = new ArgumentChecker();
			ac.CheckNotNull(sr, "sr");

			//Can't use exceptions here because we would throw an endless loop of exceptions

			// resource string not defined
			if(sr == ResourceNotDefined)
			{
				// ResourceNotDefined is answered without a resource lookup, which avoids lookup
				// failures calling back into this method. args[0] must hold the name of the
				// missing resource.
				return new ApplicationException(String.Format("The resource {0} is not defined.", args[0]));
			}

			ResourceManager rm = new ResourceManager("Ch.Ralrofen.DotNetLib.Resources", Assembly.GetExecutingAssembly());
			// The message is built before choosing the exception type, so every branch below
			// reuses the same localized text.
			String strMessage = sr.GetFormattedString(rm, args);
			
			#region Exceptions defined in this class
			// ArgumentNullException
			if(sr == ObjectNull)
			{
				return new ArgumentNullException( (string)args[0], strMessage);
			}										

			// ArgumentOutOfRangeException
			if(sr == StringEmpty)
			{
				return new ArgumentOutOfRangeException((string)args[0], strMessage);
			}
		
			// ArgumentOutOfRangeException
			if(sr == WrongType)
			{
				// The argument layout depends on the resource: checks that pass a type, a value or
				// a path put it in args[0] and the parameter name in args[1]; checks that pass
				// only the name put it in args[0].
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentException
			if(sr == CollectionEmpty)
			{
				// ArgumentException takes the message first and the parameter name second, the
				// reverse of ArgumentNullException and ArgumentOutOfRangeException.
				return new ArgumentException(strMessage, (string)args[0]);
			}

			// ArgumentException
			if(sr == DirectoryNotFound)
			{
				return new ArgumentException(strMessage, (string)args[1]);
			}

			// ArgumentException
			if(sr == DirectoryNotWritable)
			{
				return new ArgumentException(strMessage, (string)args[1]);
			}

			// ArgumentOutOfRangeException
			if(sr == EnumNotDefined)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentException
			if(sr == FileNotFound)
			{
				return new ArgumentException(strMessage, (string)args[1]);
			}

			// ArgumentOutOfRangeException
			if(sr == ValueEqual)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == ValueGreater)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == ValueLower)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == IsNotInterface)
			{
				return new ArgumentOutOfRangeException((string)args[0], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == IsInterface)
			{
				return new ArgumentOutOfRangeException((string)args[0], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == InvalidAhv)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == InvalidAhvPart)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == InvalidEan)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == InvalidEanPart)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// ArgumentOutOfRangeException
			if(sr == InvalidEsr)
			{
				return new ArgumentOutOfRangeException((string)args[1], strMessage);
			}

			// FormatException
			if(sr == InvalidZsr)
			{
				// Format errors carry no parameter name, so args are used only for the message
				// text.
				return new FormatException(strMessage);
			}

			// FormatException
			if(sr == NoBooleanFormat)
			{
				return new FormatException(strMessage);
			}
			#endregion
	
			#region Plug-In-Manager Exceptions

			// TooManyPlugInsFoundException
			if(sr == TooManyPlugIns)
			{
				return new TooManyPlugInsFoundException(strMessage);
			}

			// PlugInNotFoundException
			if(sr == PlugInNotFound)
			{
				return new PlugInNotFoundException(strMessage);
			}
			
			// PlugInNotFoundException
			if(sr == PlugInNotFoundByName)
			{
				return new PlugInNotFoundException(strMessage);
			}
			// CreateInstanceFailedException
			if(sr == CreateInstanceFailed)
			{
				return new CreateInstanceFailedException(strMessage);
			}	

			// PlugInAlreadyLoadedException
			if(sr == PlugInAlreadyLoaded)
			{
				return new PlugInAlreadyLoadedException(strMessage);
			}	
			#endregion

			//currently not implemented
			throw new NotImplementedException(String.Format("Exception for resource {0} could not be created.", sr.Value));
		}

		#region DotNetLib Resources
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly  static StringResource ObjectNull = new StringResource("Exception_ObjectNull");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource StringEmpty = new StringResource("Exception_StringEmpty");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource WrongType = new StringResource("Exception_WrongType");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource FileNotFound = new StringResource("Exception_FileNotFound");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource DirectoryNotFound = new StringResource("Exception_DirectoryNotFound");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource DirectoryNotWritable = new StringResource("Exception_DirectoryNotWritable");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource CollectionEmpty = new StringResource("Exception_CollectionEmpty");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource ValueLower = new StringResource("Exception_ValueLower");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource ValueGreater = new StringResource("Exception_ValueGreater");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource ValueEqual = new StringResource("Exception_ValueEqual");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource EnumNotDefined = new StringResource("Exception_EnumNotDefined");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource IsInterface = new StringResource("Exception_IsInterface");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource IsNotInterface = new StringResource("Exception_IsNotInterface");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource InvalidAhv = new StringResource("Exception_InvalidAhv");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource InvalidAhvPart = new StringResource("Exception_InvalidAhvPart");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource InvalidEan = new StringResource("Exception_InvalidEan");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource InvalidEanPart = new StringResource("Exception_InvalidEanPart");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource InvalidEsr = new StringResource("Exception_InvalidEsr");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource InvalidZsr = new StringResource("Exception_InvalidZsr");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource NoBooleanFormat = new StringResource("Exception_NoBooleanFormat");

		#region PluginManager resources
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource TooManyPlugIns = new StringResource("Exception_TooManyPlugIns");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource PlugInNotFound = new StringResource("Exception_PlugInNotFound");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource PlugInNotFoundByName = new StringResource("Exception_PlugInNotFoundByName");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource CreateInstanceFailed = new StringResource("Exception_CreateInstanceFailed");
		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource PlugInAlreadyLoaded = new StringResource("Exception_PlugInAlreadyLoaded");
		#endregion
		#region ExceptionProvider resources

		/// <summary>
		/// Defines the <see cref="StringResource"/> in DotNetLib.dll
		/// </summary>
		protected internal readonly static StringResource ResourceNotDefined = new StringResource("Exception_ResourceNotDefined");
		#endregion
		#endregion
	}
}
