using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Ch.Ralrofen.DotNetLib
{
	/// <summary>
	/// Summary description for AssemblyServices.
	/// </summary>
	public class AssemblyServices
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AssemblyServices() {}
	
		/// <summary>
		/// Returns true if the specified assembly contains a valid signature.
		/// </summary>
		/// <param name="path">Complete path to an assembly, for example "c:\assemblyname.dll".</param>
		/// <returns>True if the specified assembly contains a valid signature. False otherwise or if an error ocurred.</returns>
		/// <exception cref="ArgumentException">If path is null or empty.</exception>
		/// <exception cref="ArgumentException">If the specified file does not exist.</exception>
		public bool VerifySignature(string path)
		{
			// Null, empty or missing paths throw instead of returning false.
			ArgumentChecker checker = new ArgumentChecker();
			checker.CheckStringNotNullOrEmpty(path, "path"); 
			checker.CheckFileExists(path, "path"); 

			bool verified = false; 
			// The native call can succeed without verifying; both the return value and the out
			// flag must be true.
			bool result = StrongNameSignatureVerificationEx(path, true, ref verified);
			return result && verified;
		}

		/// <summary>
		/// Returns true if the specified <code>Assembly</code> is a Ralrofen Assembly.
		/// </summary>
		/// <param name="assembly">The <code>Assembly</code> to be checked.</param>
		/// <returns>True if the specified <code>Assembly</code> is a Ralrofen Assembly.</returns>
		public bool IsRalrofenAssembly(Assembly assembly)
		{
			// A match means the assembly was signed with the same public key as this library.
			ArgumentChecker checker = new ArgumentChecker();
			checker.CheckNotNull(assembly, "assembly");

			// Compares against this library's own key; if this library is unsigned the key is
			// empty and only other unsigned assemblies match.
			byte[] expexted = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
			return HasPublicKey(assembly, expexted);
		}

		/// <summary>
		/// Returns true if the specified assembly contains the given public key.
		/// </summary>
		/// <param name="assembly">Assembly to check.</param>
		/// <param name="expexted">Expected <code>PublicKey</code>.</param>
		/// <returns>True if the specified assembly contains the given public key; False, otherwise.</returns>
		public bool HasPublicKey(Assembly assembly, byte[] expexted)
		{
			// Byte-by-byte comparison; a null expected array or a null key from the assembly
			// throws instead of returning false.
			byte[] current = assembly.GetName().GetPublicKey();

			if (expexted.Length != current.Length)
				return false;

			for (int i=0; i < expexted.Length; i++)
				if (expexted[i] != current[i])
					return false;

			return true;
		}

		/// <summary>
		/// Returns true if the specified assembly contains the given public key token.
		/// </summary>
		/// <param name="assembly">Assembly to check.</param>
		/// <param name="expexted">Expected <code>PublicKeyToken</code>.</param>
		/// <returns>True if the specified assembly contains the given public key token; False, otherwise.</returns>
		public bool HasPublicKeyToken(Assembly assembly, byte[] expexted)
		{
			byte[] current = assembly.GetName().GetPublicKeyToken();

			if (expexted.Length != current.Length)
				return false;

			for (int i=0; i < expexted.Length; i++)
				if (expexted[i] != current[i])
					return false;

			return true;
		}

		[DllImport("mscoree.dll", CharSet=CharSet.Unicode)]
		static extern private bool StrongNameSignatureVerificationEx (
			string path, bool force, ref bool wasVerfified);
	}
}
