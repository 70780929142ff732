using System;

using Ch.Ralrofen.DotNetLib;

namespace Ch.Ralrofen.Examples
{
	/// <summary>
	/// Tells for each number on the command line which of the library's number types accept it,
	/// and for each one that refuses it the message of the exception its Value setter throws.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			foreach (string number in args)
			{
				Console.WriteLine(number);
				Check("Ahv11Number", delegate { new Ahv11Number().Value = number; });
				Check("Ahv13Number", delegate { new Ahv13Number().Value = number; });
				Check("EanNumber", delegate { new EanNumber().Value = number; });
				Check("EsrNumber", delegate { new EsrNumber().Value = number; });
				Check("ZsrNumber", delegate { new ZsrNumber().Value = number; });
			}
		}

		private static void Check(string name, Action setValue)
		{
			try
			{
				setValue();
				Console.WriteLine("\t{0}: accepted", name);
			}
			catch (Exception e)
			{
				Console.WriteLine("\t{0}: refused: {1}", name, e.Message);
			}
		}
	}
}
