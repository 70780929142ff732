using System;

namespace Ch.Ralrofen.DotNetLib
{
	/// <summary>
	/// This class is used to raise exceptions.
	/// </summary>
	public class ExceptionProvider
	{
		#region Properties
		/// <summary>
		/// A default creator exists from the start, so GetException works without any setup.
		/// </summary>
		private static ExceptionCreator creator = new ExceptionCreator();
	
		/// <summary>
		/// Specifies an <see cref="ExceptionCreator"/> used to create exceptions. If not initialized, it returns a default <see cref="ExceptionCreator"/>.
		/// </summary>
		public static ExceptionCreator Creator
		{
			set
			{
				// Null is rejected so that GetException never has to dereference a null creator.
				ArgumentChecker ac = new ArgumentChecker();
				ac.CheckNotNull(value, "value");

				creator = value;
			}
			get
			{
				return creator;
			}
		}
		#endregion

		/// <summary>
		/// Provides an <see cref="System.Exception"/> for a predefined standard exception from the localized resource files and inserts optionally additional information.
		/// </summary>
		/// <param name="sr">Predefined exception</param>
		/// <param name="args">Argument information</param>
		/// <returns><see cref="System.Exception"/>-Object</returns>
		public static Exception GetException(StringResource sr, params Object[] args)
		{			
			// All checks and library code route through here, so replacing Creator changes the
			// exceptions thrown everywhere.
			return creator.CreateException(sr, args);			
		}
	}
}
