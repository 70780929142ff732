/*
 * Plug-ins for the manager tests: First and Second share ITwin, so a lookup by that interface
 * finds two, and Faulty's constructor throws, so it can be found but never created.
 */
using System;

namespace Ch.Ralrofen.Tests.PlugIns
{
	public class First : IPlugIn, ITwin
	{
		public string Name
		{
			get { return "First"; }
		}
	}

	public class Second : IPlugIn, ITwin
	{
		public string Name
		{
			get { return "Second"; }
		}
	}

	public class Faulty : IPlugIn, IFaulty
	{
		public Faulty()
		{
			throw new InvalidOperationException("Faulty cannot start.");
		}

		public string Name
		{
			get { return "Faulty"; }
		}
	}
}
