using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace Ch.Ralrofen.DotNetLib
{
    /// <summary>
    /// Routines to get directories. Useful for plugin architectures. 
    /// </summary>
    public class DirectoryServices
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public DirectoryServices()
        {
        }
        #region Get Subdirectories

       /// <summary>
        /// Returns a list of all Directoryinfos at a certain path
        /// </summary>
        /// <param name="path">some string, not null, not empty</param>
        /// <returns>Array of DirectoryInfos</returns>
        public DirectoryInfo[] GetSubdirectories(string path)
        {
            // int.MaxValue stands for unlimited depth.
            return GetSubdirectories(path,int.MaxValue);
        }
        
        /// <summary>
        /// Returns a list of all Directoryinfos at a certain path
        /// </summary>
        /// <param name="path">some string, not null, not empty</param>
        /// <param name="depth">must be at least zero, zero gives no Directories</param>
        /// <returns>Array of DirectoryInfos</returns>
        public DirectoryInfo[] GetSubdirectories(string path, int depth)
        {
            ArgumentChecker checker=new ArgumentChecker();
            checker.CheckStringNotNullOrEmpty(path,"path");
            // The string overloads also check that the directory exists. The DirectoryInfo
            // overloads check only for null, so a missing folder fails later, at GetDirectories.
            checker.CheckDirectoryExists(path,"path");

            DirectoryInfo di=new DirectoryInfo(path);
            return GetSubdirectories(di,depth);
        }
        
        /// <summary>
        /// Returns a list of all Directoryinfos at a certain path
        /// </summary>
        /// <param name="directory">some directory, not null, not empty</param>
        /// <returns>Array of DirectoryInfos</returns>
        public DirectoryInfo[] GetSubdirectories(DirectoryInfo directory)
        {
            return GetSubdirectories(directory,int.MaxValue);
        }

        /// <summary>
        /// Returns a list of all Directoryinfos at a certain path
        /// </summary>
        /// <param name="directory">some directory, not null, not empty</param>
        /// <param name="depth">must be at least zero, zero gives no Directories</param>
        /// <returns>Array of DirectoryInfos</returns>
        public DirectoryInfo[] GetSubdirectories(DirectoryInfo directory, int depth)
        {
            ArgumentChecker checker=new ArgumentChecker();
            checker.CheckNotNull(directory,"directory");
            // A negative depth is rejected, because the recursion would never equal it and so
            // would never stop early.
            checker.CheckNotLower(depth, 0, "depth");
                  
            ArrayList list=new ArrayList();
            FillDirectoryList(list,directory,depth,0);

            // The ArrayList holds only DirectoryInfo objects, so the typed copy cannot fail on the
            // element type.
            return (DirectoryInfo[])list.ToArray(typeof(DirectoryInfo));
        }
        #endregion

        #region Get Subdirectorynames
        
        /// <summary>
        /// Returns the full names of all directories at a certain path
        /// </summary>
        /// <param name="path">some string, not null, not empty</param>
        /// <returns>Array of string</returns>
        public string[] GetSubdirectoryNames(string path)
        {
            return GetSubdirectoryNames(path,int.MaxValue);
        }
        
        /// <summary>
        /// Returns the full names of all directories at a certain path
        /// </summary>
        /// <param name="path">some string, not null, not empty</param>
        /// <param name="depth">must be at least zero, zero gives no Directories</param>
        /// <returns>Array of string</returns>
        public string[] GetSubdirectoryNames(string path, int depth)
        {
            ArgumentChecker checker=new ArgumentChecker();
            checker.CheckStringNotNullOrEmpty(path,"path");
            checker.CheckDirectoryExists(path,"path");

            DirectoryInfo di=new DirectoryInfo(path);
            return GetSubdirectoryNames(di,depth);
        }
        
        /// <summary>
        /// Returns the full names of all directories at a certain path
        /// </summary>
        /// <param name="directory">some directory, not null, not empty</param>
        /// <returns>Array of string</returns>
        public string[] GetSubdirectoryNames(DirectoryInfo directory)
        {
            return GetSubdirectoryNames(directory,int.MaxValue);
        }

        /// <summary>
        /// Returns the full names of all directories at a certain path
        /// </summary>
        /// <param name="directory">some directory, not null, not empty</param>
        /// <param name="depth">must be at least zero, zero gives no Directories</param>
        /// <returns>Array of strings</returns>
        public string[] GetSubdirectoryNames(DirectoryInfo directory, int depth)
        {
            ArgumentChecker checker=new ArgumentChecker();
            checker.CheckNotNull(directory,"directory");
            checker.CheckNotLower(depth, 0, "depth");
                  
            ArrayList list=new ArrayList();
            FillDirectoryList(list,directory,depth,0);

            // convert to string array
            int count=0;
            // The array is sized from the list and filled in the same order, so entry n is the
            // full path of the nth directory found.
            string[] stringarr=new string[list.Count];
            foreach (DirectoryInfo d in list)
            {
                stringarr[count]=d.FullName;
                count++;
            }
            return stringarr;
        }
        #endregion

        #region Properties
        
        /// <summary>
        /// Gets the current directory, where an executable is running from within.
        /// If it is an assembly from a global assembly cache it will give the current directory.
        /// </summary>
        public string InstallationDirectory
        {
            get
            {
                string inidir=Environment.CurrentDirectory;
                // GetCallingAssembly reports the assembly that called this getter, not this
                // library. Wrapping the call in another helper or inlining it can change which
                // assembly is reported.
                Assembly asm=Assembly.GetCallingAssembly();
                // if the calling assembly is not loaded from the global assembly cache,
                // we set the inidir to its location
                if (!asm.GlobalAssemblyCache)
                {
                    inidir=Path.GetDirectoryName(asm.Location); 
                }

                return inidir;
            }
        }

        /// <summary>
        /// Gives the path of the running .net framework. In fact it does that by
        /// returning the path of the core assembly.
        /// </summary>
        public string FrameworkDirectory
        {
            get
            {
                // The folder of the assembly that defines object is taken as the runtime folder.
                return Path.GetDirectoryName(typeof(object).Assembly.Location);
            }
        }
        #endregion

        #region Helpers
       
        /// <summary>
        /// recursive function for filling the directory list
        /// </summary>
        /// <param name="list">list the found directories are added to</param>
        /// <param name="directory">directory to search</param>
        /// <param name="maxdepth">maximum depth</param>
        /// <param name="currentdepth">current depth</param>
        private void FillDirectoryList(ArrayList list, DirectoryInfo directory, int maxdepth, int currentdepth)
        {
            // Stops when the current level reaches the limit, so a depth of 0 adds nothing and a
            // depth of 1 adds only the direct children. The int.MaxValue default never stops the
            // walk in practice.
            if (currentdepth==maxdepth)
            {
                return;
            }

            // Depth-first pre-order: each directory is added before its own subdirectories. For a
            // tree a\b plus c, the list is a, a\b, c. A directory that cannot be read throws out
            // of the whole call, and nothing collected so far is returned.
            foreach (DirectoryInfo d in directory.GetDirectories())
            {
                list.Add(d);
                FillDirectoryList(list,d,maxdepth, currentdepth+1);
            }
        }
        #endregion
    }
}
