using System;
using System.Resources;

namespace Ch.Ralrofen.DotNetLib
{
	/// <summary>
	/// Simmplifies the implementation of internationalized strings.
	/// </summary>
	[Serializable]
	public class StringResource:StringID
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id">An unique identification of a string.</param>
		public StringResource(string id) : base(id) {}	

		/// <summary>
		/// Returns an internationalized string using the specified <code>ResourceManager</code>. The
		/// ID of this <code>StringResource</code> is used as key. The parameter <paramref name="args"/>
		/// is used to format the specified content of the related string.
		/// </summary>
		/// <param name="resourcemanager">A <code>ResourceManager</code> that contains the string.</param>
		/// <param name="args">Parameter to format the string.</param>
		/// <returns>A formated internationalized string.</returns>
/// <exception cref="ArgumentException">If resourcemanager is null.</exception>
/// <exception cref="Ch.Ralrofen.DotNetLib.Exceptions.ArgumentException">If resourcemanager is null.</exception>
/// <exception cref="Ch.Ralrofen.DotNetLib.Exceptions.ResourceManager.NotDefinedException">If the specified
    /// <code>ResourceManager</code> does not contain a resource with the specified name.</exception>
		public string GetFormattedString(ResourceManager resourcemanager, params object[] args)
		{
			// Argument zero of the format is always Environment.NewLine, so the caller's args
			// start at {1}; a resource "A{0}B {1}" with args ("x") yields "A", a line break, "B
			// x".
			ArgumentChecker checker = new ArgumentChecker();
			checker.CheckNotNull(resourcemanager, "resourcemanager");

			string format = resourcemanager.GetString(this.Value);

			// A missing key throws rather than returning null.
			if (format == null)
				throw ExceptionProvider.GetException(ExceptionCreator.ResourceNotDefined, this.Value);

			// Passing no args still works, giving one element; a null args array throws.
			object[] newargs = new object[args.Length+1];
			args.CopyTo(newargs, 1);
			newargs[0] = Environment.NewLine;

			return String.Format(format, newargs);
		}
	}
}
