/*
 * Finds plug-in types in assemblies under one or more directories and hands them out as types or
 * as new instances. Every constructor ends in the string[] one, which checks its arguments and
 * loads at once; Refresh repeats the load over the same directory list. Loading checks each file's
 * strong-name signature, lets AssemblyLoading handlers cancel the file, loads it, keeps it only if
 * its public key equals this library's, and collects its non-interface types that implement the
 * plug-in interface into plugInList. The query methods filter that list by a requested interface,
 * and load progress is reported through static events.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;

namespace Ch.Ralrofen.DotNetLib
{
	public class PlugInManager
	{
		#region Members
		private ArrayList plugInList;
		private string[] directories;
		private Type plugInInterface;
		#endregion

		#region .ctor
		public PlugInManager(string directory, Type plugInInterface) : this(directory, plugInInterface, false) 
		{
		}
		public PlugInManager(string directory, Type plugInInterface, bool scan) : this(directory, plugInInterface, scan, int.MaxValue)
		{
		}
		/// <summary>
		/// The directory list is built only once here, so Refresh never picks up subdirectories
		/// created after construction.
		/// </summary>
		public PlugInManager(string directory, Type plugInInterface, bool scan, int depth) : this(GetDirectories(directory, scan, depth), plugInInterface) 
		{
		}
		/// <summary>
		/// Loads immediately, so LoadStatusChanged and AssemblyLoading handlers must be attached
		/// before construction to see this first load; because the events are static, they can be.
		/// </summary>
		public PlugInManager(string[] directories, Type plugInInterface)
		{
			ArgumentChecker checker = new ArgumentChecker();
			checker.CheckNotNull(directories, "directories");
			checker.CheckCollectionNotEmpty(directories, "directories");
			checker.CheckNotNull(plugInInterface, "plugInInterface");
			checker.CheckInterface(plugInInterface, "plugInInterface");

			this.directories		= directories;
			this.plugInInterface	= plugInInterface;
			
			LoadPlugIns();
		}
		#endregion

		#region Properties
		public string[] Directories
		{
			get { return this.directories; }
		}
		public Type PlugInInterface
		{
			get { return this.plugInInterface; }
		}
		#endregion

		#region Events
		/// <summary>
		/// Static: handlers receive events from every PlugInManager instance, with that instance
		/// passed as sender.
		/// </summary>
		public static event LoadStatusChangedEventHandler LoadStatusChanged;
		public static event AssemblyLoadingEventHandler   AssemblyLoading;
		#endregion

		#region Methods

		#region public
		/// <summary>
		/// Rebuilds plugInList from scratch over the same directories.
		/// </summary>
		public void Refresh()
		{
			LoadPlugIns();
		}
		public int GetCount()
		{
			return this.GetCount(this.plugInInterface);
		}
		public int GetCount(Type requestedInterface)
		{
			return this.GetMatchingPlugIns(requestedInterface).Length;
		}

		public Type GetPlugInType()
		{
			return this.GetPlugInType(this.plugInInterface);
		}	
		public Type GetPlugInType(Type requestedInterface)
		{
			return this.GetMatchingPlugIn(requestedInterface);
		}

		public Type[] GetPlugInTypes()
		{
			return this.GetPlugInTypes(this.plugInInterface);
		}
		public Type[] GetPlugInTypes(Type requestedInterface)
		{
			return this.GetMatchingPlugIns(requestedInterface);
		}
		public object GetPlugInInstance()
		{
			return this.GetPlugInInstance(this.plugInInterface);    
		}
		/// <summary>
		/// Throws unless exactly one loaded type implements requestedInterface; a new instance is
		/// created on each call.
		/// </summary>
		public object GetPlugInInstance(Type requestedInterface)
		{
			Type type = this.GetMatchingPlugIn(requestedInterface);
			
			return this.CreateInstance(type);
		}
		public object GetPlugInInstance(string fullname)
		{
			ArgumentChecker checker = new ArgumentChecker();
			checker.CheckStringNotNullOrEmpty(fullname, "fullname");

			ArrayList typeList = new ArrayList();

			// Full names are matched exactly; duplicate full names are rejected during loading, so
			// at most one type matches.
			foreach (Type type in this.plugInList)
			{
				if (type.FullName == fullname)
					typeList.Add(type);
			}

			Type[] matchtingtypes = (Type[])typeList.ToArray(typeof(Type));

			if (matchtingtypes.Length == 0)
				throw ExceptionProvider.GetException(ExceptionCreator.PlugInNotFoundByName, fullname);

			checker.CheckNotInterface(matchtingtypes[0], "fullname");

			return this.CreateInstance(matchtingtypes[0]);
		}
		public object[] GetPlugInInstances()
		{
			return this.GetPlugInInstances(this.plugInInterface);
		}
		public object[] GetPlugInInstances(Type requestedInterface)
		{
			Type[] types = this.GetMatchingPlugIns(requestedInterface);

			ArrayList list = new ArrayList(types.Length);

			foreach (Type type in types)
			{
				// Each call creates new instances; a failing constructor ends the loop and no
				// array is returned.
				list.Add(this.CreateInstance(type));
			}

			return list.ToArray();
		}
		#endregion

		#region protected & private
		/// <summary>
		/// Returns directory first, then its subdirectories down to depth when scan is true;
		/// without scanning the result has just one entry.
		/// </summary>
		private static string[] GetDirectories(string directory, bool scan, int depth)
		{
			ArgumentChecker checker = new ArgumentChecker();
			checker.CheckStringNotNullOrEmpty(directory, "directory");
			checker.CheckDirectoryExists(directory, "directory");

			string[] subdirectories = new string[0];

			if (scan)
			{
				DirectoryServices services = new DirectoryServices();
				subdirectories = services.GetSubdirectoryNames(directory, depth);	
			}
			
			string[] directories = new string[subdirectories.Length + 1];
			directories[0] = directory;
			subdirectories.CopyTo(directories, 1);

			return directories;
		}
		protected virtual void LoadPlugIns()
		{
			try
			{
				this.OnLoadStatusChanged(new LoadStatusChangedEventArgs(LoadStatus.Started));

				// The list is replaced before scanning, so an exception thrown while reading a
				// directory leaves only the types found up to that point.
				this.plugInList  = new ArrayList();

				foreach (string directory in this.directories)
				{
					this.LoadPlugIns(directory);
				}
			}
			finally
			{
				// Finished is raised even when loading or a Started handler throws.
				this.OnLoadStatusChanged(new LoadStatusChangedEventArgs(LoadStatus.Finished));
			}
		}
		private void LoadPlugIns(string directory)
		{
			ArgumentChecker checker = new ArgumentChecker();
			checker.CheckStringNotNullOrEmpty(directory, "directory");
			checker.CheckDirectoryExists(directory, "directory");

            DirectoryInfo info = new DirectoryInfo (directory);

			foreach (FileInfo file in info.GetFiles())
			{
				try
				{
					AssemblyServices services = new AssemblyServices();
					// Files that fail strong-name verification are skipped before any event is
					// raised for them.
					if (services.VerifySignature(file.FullName))
					{
						AssemblyLoadingEventArgs loadingargs = new AssemblyLoadingEventArgs(file.FullName);
						this.OnLoading(loadingargs);

						// A handler that sets Cancel skips this file, and no AssemblyStarted or
						// AssemblyFinished is raised for it.
						if (!loadingargs.Cancel)
						{
							try
							{
								this.OnLoadStatusChanged(new LoadStatusChangedEventArgs(LoadStatus.AssemblyStarted, file.FullName));
								Assembly assembly = Assembly.LoadFile(file.FullName);
								// Only assemblies whose public key equals this library's own are
								// searched for plug-ins; other assemblies are loaded but add
								// nothing.
								if (services.IsRalrofenAssembly(assembly))
								{
									this.ExtractPlugIns(assembly);
								}
							}
							finally
							{
								this.OnLoadStatusChanged(new LoadStatusChangedEventArgs(LoadStatus.AssemblyFinished, file.FullName));
							}
						}
					}
				}
				catch (BadImageFormatException)
				{
					// we have tried to load a none .NET dll, or an error occured;
					// to prevent a rngTerminate exception or none working plug ins
					// we ignore this exception
				}
				catch (FileLoadException)
				{ 
					// we have tried to load a none .NET dll, or an error occured;
					// to prevent a rngTerminate exception or none working plug ins
					// we ignore this exception
				}
				catch(ReflectionTypeLoadException)
				{
					// GetTypes in ExtractPlugIns throws this when types of the assembly cannot be
					// loaded; the finally above has already raised AssemblyFinished, so listeners
					// see AssemblyError after it.
					this.OnLoadStatusChanged(new LoadStatusChangedEventArgs(LoadStatus.AssemblyError, file.FullName));
				}
			}
		}

		#region Events
		private void OnLoadStatusChanged(LoadStatusChangedEventArgs args)
		{
			if (LoadStatusChanged != null)
				LoadStatusChanged(this, args);
		}

		private void OnLoading(AssemblyLoadingEventArgs args)
		{
			if (AssemblyLoading != null)
				AssemblyLoading(this, args);
		}
		#endregion

		private object CreateInstance(Type type)
		{
			// Needs a public parameterless constructor; an exception from the plug-in's own
			// constructor arrives wrapped, so the inner exception's message is reported.
			try	{ return Activator.CreateInstance(type); }
			catch (Exception e)
			{
				Exception cause = e.InnerException != null ? e.InnerException : e;
				throw ExceptionProvider.GetException(ExceptionCreator.CreateInstanceFailed, type.ToString(), cause.Message);
			}
		}
		private void ExtractPlugIns(Assembly assembly)
		{
			foreach (Type type in assembly.GetTypes())
			{
				// Interfaces are skipped; each other type whose interfaces include
				// plugInInterface, directly or through inheritance, is added once, because
				// GetInterfaces lists each interface a single time.
				if (type.IsInterface == false)
				{
					Type[] interfaces = type.GetInterfaces();
					foreach (Type i in interfaces)
					{
						if (i == this.plugInInterface)
						{
							// Throws on a second type with the same full name, from this assembly
							// or an earlier one, which ends the whole load.
							this.CheckPlugInAlreadyLoaded(type);
							this.plugInList.Add(type);
						}
					}
				}
			}
		}
		private void CheckPlugInAlreadyLoaded(Type type)
		{
			foreach (Type plugInType in this.plugInList)
			{
				if (plugInType.FullName == type.FullName)
					throw ExceptionProvider.GetException(ExceptionCreator.PlugInAlreadyLoaded, type);
			}
		}
		/// <summary>
		/// All listed types implement plugInInterface, so asking for another interface returns only
		/// the types that implement both; requestedInterface must be a non-null interface.
		/// </summary>
		private Type[] GetMatchingPlugIns(Type requestedInterface)
		{
			ArgumentChecker checker = new ArgumentChecker();
			checker.CheckNotNull(requestedInterface, "requestedInterface");
			checker.CheckInterface(requestedInterface, "requestedInterface");

			ArrayList list = new ArrayList();

			foreach (Type type in this.plugInList)
			{
				Type[] interfaces = type.GetInterfaces();

				foreach (Type i in interfaces)
				{
					if (i == requestedInterface)
						list.Add(type);
				}
			}

			return (Type[])list.ToArray(typeof(Type));
		}
		private Type GetMatchingPlugIn(Type requestedInterface)
		{
			Type[] plugintypes = this.GetMatchingPlugIns(requestedInterface);

			// Exactly one match is required: two or more matches throw, and so does none.
			if (plugintypes.Length > 1)
				throw ExceptionProvider.GetException(ExceptionCreator.TooManyPlugIns, requestedInterface);
			if (plugintypes.Length == 0)
				throw ExceptionProvider.GetException(ExceptionCreator.PlugInNotFound, requestedInterface);

			return plugintypes[0];
		}
		#endregion
		#endregion

		#region Classes
		/// <summary>
		/// Exception base class.
		/// </summary>
		public abstract class PlugInException:ApplicationException
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="message">A text message describing the exception.</param>
			protected PlugInException(string message):base(message) {}
		}

		/// <summary>
		/// PlugIn Not Found Exception.
		/// </summary>
		public class PlugInNotFoundException:PlugInException
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="message">A text message describing the exception.</param>
			internal PlugInNotFoundException(string message):base(message) {}
		}
		public class TooManyPlugInsFoundException:PlugInException
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="message">A text message describing the exception.</param>
			internal TooManyPlugInsFoundException(string message):base(message) {}
		}
		public class CreateInstanceFailedException:PlugInException
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="message">A text message describing the exception.</param>
			internal CreateInstanceFailedException(string message):base(message) {}
		}
		public class PlugInAlreadyLoadedException:PlugInException
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="message">A text message describing the exception.</param>
			internal PlugInAlreadyLoadedException(string message):base(message) {}
		}
		#endregion
	}

	public class LoadStatusChangedEventArgs:EventArgs
	{
		private LoadStatus	status;
		private string		assemblyPath;

		/// <summary>
		/// Started and Finished carry no path, so AssemblyPath is null for them.
		/// </summary>
		internal LoadStatusChangedEventArgs(LoadStatus status) : this(status, null)
		{ }
		internal LoadStatusChangedEventArgs(LoadStatus status, string assemblyPath)
		{
			this.status			= status;
			this.assemblyPath	= assemblyPath;
		}

		public LoadStatus Status
		{
			get { return this.status; }
		}
		public string AssemblyPath
		{
			get { return this.assemblyPath; }
		}
	}

	/// <summary>
	/// AssemblyLoading handlers set Cancel to keep the file at AssemblyPath from being loaded.
	/// </summary>
	public class AssemblyLoadingEventArgs: System.ComponentModel.CancelEventArgs
	{
		private string assemblyPath;

		internal AssemblyLoadingEventArgs(string assemblyPath)
		{
			this.assemblyPath = assemblyPath;
		}

		public string AssemblyPath
		{
			get { return this.assemblyPath; }
		}
	}
}
