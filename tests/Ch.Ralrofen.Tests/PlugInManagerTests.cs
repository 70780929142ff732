/*
 * Loads plug-ins from temporary folders through PlugInManager. Each folder gets copies of test
 * plug-in assemblies from the test output directory, plus a text file that is not an assembly.
 * Three types are found, all from the assembly named PlugIns. The tests cover scan depth, the
 * static LoadStatusChanged and AssemblyLoading events, refused lookups, the same assembly seen in
 * two folders, and Refresh. Static handlers are removed in a finally block so they cannot reach
 * later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ch.Ralrofen.DotNetLib;
using Ch.Ralrofen.Tests.PlugIns;
using Xunit;

namespace Ch.Ralrofen.Tests
{
	public class PlugInManagerTests
	{
		/// <summary>
		/// Fills a folder, made if need be, with the given plug-in files, copied from beside the tests, and a file that is no assembly.
		/// </summary>
		private static string MakeFolder(string folder, params string[] files)
		{
			// CreateDirectory also succeeds when the folder already exists, so MakeFolder can add
			// files to an existing folder, as the Refresh test does.
			Directory.CreateDirectory(folder);
			// The scan is given a file that is not an assembly.
			File.WriteAllText(Path.Combine(folder, "readme.txt"), "no assembly");
			foreach (string file in files)
				File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(folder, file));
			return folder;
		}

		private static string NewFolder(params string[] files)
		{
			return MakeFolder(Directory.CreateTempSubdirectory().FullName, files);
		}

		private static readonly string[] AllPlugIns = { "PlugIns.dll", "PlugIns.Unsigned.dll", "PlugIns.OtherKey.dll" };

		[Fact]
		public void ThePlugInsOfAFolderAreFoundAndCreated()
		{
			PlugInManager manager = new PlugInManager(NewFolder(AllPlugIns), typeof(IPlugIn));

			// Faulty is counted although its constructor throws, because counting and listing
			// types create no instances.
			Assert.Equal(3, manager.GetCount());
			Assert.Equal(new[] { "Faulty", "First", "Second" }, manager.GetPlugInTypes().Select(t => t.Name).OrderBy(n => n));
			Assert.All(manager.GetPlugInTypes(), t => Assert.Equal("PlugIns", t.Assembly.GetName().Name));
			// First and Second both implement ITwin.
			Assert.Equal(2, manager.GetCount(typeof(ITwin)));
			Assert.Equal(new[] { "First", "Second" }, manager.GetPlugInInstances(typeof(ITwin)).Cast<IPlugIn>().Select(p => p.Name).OrderBy(n => n));
			// A plug-in can also be looked up by its full type name.
			Assert.Equal("First", ((IPlugIn)manager.GetPlugInInstance("Ch.Ralrofen.Tests.PlugIns.First")).Name);
			// GetPlugInType returns Faulty's type without running its constructor.
			Assert.Equal("Faulty", manager.GetPlugInType(typeof(IFaulty)).Name);
		}

		[Fact]
		public void AScanFindsPlugInsDownToItsDepth()
		{
			string root = NewFolder();
			// The plug-in lies two folder levels below the root.
			MakeFolder(Path.Combine(root, "a", "b"), "PlugIns.dll");

			// Without the recursive flag only the root is scanned. Depth 1 reaches a, depth 2
			// reaches a/b, and recursion without a depth has no limit.
			Assert.Equal(0, new PlugInManager(root, typeof(IPlugIn)).GetCount());
			Assert.Equal(0, new PlugInManager(root, typeof(IPlugIn), true, 1).GetCount());
			Assert.Equal(3, new PlugInManager(root, typeof(IPlugIn), true, 2).GetCount());
			Assert.Equal(3, new PlugInManager(root, typeof(IPlugIn), true).GetCount());
		}

		[Fact]
		public void LoadingReportsEachVerifiedFileAndCanBeCancelled()
		{
			string folder = NewFolder(AllPlugIns);
			List<string> events = new List<string>();
			// The overall Started and Finished entries end in a space, because their file-name
			// part is empty.
			LoadStatusChangedEventHandler record = (sender, e) => events.Add(e.Status + " " + Path.GetFileName(e.AssemblyPath));
			// Only PlugIns.dll is cancelled.
			AssemblyLoadingEventHandler cancel = (sender, e) => e.Cancel = Path.GetFileName(e.AssemblyPath) == "PlugIns.dll";

			PlugInManager.LoadStatusChanged += record;
			try
			{
				PlugInManager manager = new PlugInManager(folder, typeof(IPlugIn));
				Assert.Equal("Started ", events.First());
				Assert.Equal("Finished ", events.Last());
				string[] files = events.Skip(1).Take(events.Count - 2).ToArray();
				// There are four entries, a start and a finish for each of two files. The third
				// copy gets no entries at all.
				Assert.Equal(4, files.Length);
				foreach (string file in new[] { "PlugIns.dll", "PlugIns.OtherKey.dll" })
					Assert.Equal(Array.IndexOf(files, "AssemblyStarted " + file) + 1, Array.IndexOf(files, "AssemblyFinished " + file));

				events.Clear();
				PlugInManager.AssemblyLoading += cancel;
				// Refresh scans the folder again, this time with the cancel handler attached.
				manager.Refresh();
				Assert.Equal(0, manager.GetCount());
				// The cancelled file produces no entries and contributes no plug-ins.
				Assert.Equal(new[] { "Started ", "AssemblyStarted PlugIns.OtherKey.dll", "AssemblyFinished PlugIns.OtherKey.dll", "Finished " }, events);
			}
			finally
			{
				// The handlers are static, so they must be removed here or later tests would keep
				// calling them.
				PlugInManager.LoadStatusChanged -= record;
				PlugInManager.AssemblyLoading -= cancel;
			}
		}

		[Fact]
		public void RequestsThatFindNoSinglePlugInAreRefused()
		{
			PlugInManager manager = new PlugInManager(NewFolder(AllPlugIns), typeof(IPlugIn));

			// ITwin matches two types, so a request for a single type is refused.
			Assert.Throws<PlugInManager.TooManyPlugInsFoundException>(() => manager.GetPlugInType(typeof(ITwin)));
			// No plug-in implements IComparable.
			Assert.Throws<PlugInManager.PlugInNotFoundException>(() => manager.GetPlugInInstance(typeof(IComparable)));
			Assert.Throws<PlugInManager.PlugInNotFoundException>(() => manager.GetPlugInInstance("Ch.Ralrofen.Tests.PlugIns.Third"));
			Exception e = Assert.Throws<PlugInManager.CreateInstanceFailedException>(() => manager.GetPlugInInstance(typeof(IFaulty)));
			// The message includes the message thrown by Faulty's constructor.
			Assert.Equal("The plug-in Ch.Ralrofen.Tests.PlugIns.Faulty could not be created: Faulty cannot start.", e.Message);
			// string is not an interface, so it is refused as a requested or plug-in interface.
			Assert.Equal("requestedInterface", Assert.Throws<ArgumentOutOfRangeException>(() => manager.GetCount(typeof(string))).ParamName);
			Assert.Equal("plugInInterface", Assert.Throws<ArgumentOutOfRangeException>(() => new PlugInManager(NewFolder(), typeof(string))).ParamName);
		}

		[Fact]
		public void APlugInIsLoadedOnce()
		{
			// The same assembly found in two folders is refused with PlugInAlreadyLoadedException.
			Assert.Throws<PlugInManager.PlugInAlreadyLoadedException>(() => new PlugInManager(new[] { NewFolder("PlugIns.dll"), NewFolder("PlugIns.dll") }, typeof(IPlugIn)));
		}

		[Fact]
		public void RefreshFindsAPlugInCopiedInLater()
		{
			string folder = NewFolder();
			PlugInManager manager = new PlugInManager(folder, typeof(IPlugIn));
			Assert.Equal(0, manager.GetCount());

			MakeFolder(folder, "PlugIns.dll");
			// A manager does not see a file added after its scan until Refresh scans the folder
			// again.
			manager.Refresh();
			Assert.Equal(3, manager.GetCount());
		}
	}
}
