using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;

namespace Ch.Ralrofen.DotNetLib
{
	/// <summary>
	/// This class is used to check if a instance of an application already runing.
	/// </summary>
	public class InstanceChecker
	{
		/// <summary>
		/// The mutex is kept in a static field so it stays alive as long as the process; while it
		/// exists, later starts see the name as already taken.
		/// </summary>
		private static Mutex mutexInstance;
		
		[DllImport("User32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("User32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("User32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);		
		
		/// <summary>
		/// Checks if another instance of this application already exists.
		/// </summary>
		/// <param name="appId">Unique id of the application. Note: unique over all users of the system.</param>
		/// <returns></returns>
		public static bool IsAnotherInstanceRunning(Guid appId)
		{
			Process pr = Process.GetCurrentProcess();

			// The name combines the module file name with appId, so the same GUID used by a
			// different executable name does not collide.
			string mutexName = pr.MainModule.ModuleName + appId.ToString();

			bool bNew;
			// The mutex is not requested as owned; only bNew is used, and it is false when the
			// named mutex already exists.
			mutexInstance = new Mutex(false, mutexName, out bNew);

			return !bNew;
		}

		/// <summary>
		/// Activates another instance of this application. Only to be called after IsAnotherInstanceRunning has been called with true.
		/// </summary>
		public static void ActivateOtherInstance()
		{
			Process processCurrent = Process.GetCurrentProcess();

			// Processes are found by name first, then narrowed down by full path, so an executable
			// with the same name from another location is ignored.
			Process[] processCollection = Process.GetProcessesByName(processCurrent.ProcessName);
			
			IntPtr hWnd;
			foreach(Process prTmp in processCollection)
			{
				if(prTmp.Id != processCurrent.Id && 
					prTmp.MainModule.FileName == processCurrent.MainModule.FileName)
				{
					hWnd = prTmp.MainWindowHandle;

					// MainWindowHandle is zero when the main window is hidden, so the top-level
					// windows are searched for one that belongs to the process.
					if(hWnd == IntPtr.Zero)
					{
						hWnd = FindActiveWindowHandle(prTmp.Id);
					}

					if(hWnd != IntPtr.Zero)
					{
						// Value 9 is SW_RESTORE, which restores a minimized window; a window that
						// is not minimized is only brought to the front.
						if(IsIconic(hWnd))
						{
							ShowWindow(hWnd, 9);
						}
						else
						{
							SetForegroundWindow(hWnd);
						}
					}

					// Only the first matching process is activated.
					break;
				}
			}
		}

		private delegate bool EnumWindowsDelegate(IntPtr hWnd, IntPtr lParam);

		[DllImport("User32.dll")] 
		private static extern bool EnumWindows(EnumWindowsDelegate lpEnumFunc, IntPtr lParam); 

		[DllImport("User32.dll")] 
		private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId); 

		private static IntPtr FindActiveWindowHandle(int processID)
		{
			EnumWindowsDelegate enumWindowsDelegateObj = new EnumWindowsDelegate(ProcessWindowHandles);
			// hWndActiveWindow is static, so it is reset before each search; when no window is
			// found, zero is returned rather than a handle from an earlier search.
			hWndActiveWindow = IntPtr.Zero;
			// The delegate object is held in a local until EnumWindows returns, which keeps it
			// from being collected during the callbacks.
			EnumWindows(enumWindowsDelegateObj, (IntPtr)processID); 
			return hWndActiveWindow;			
		}

		private static IntPtr hWndActiveWindow;

		private static bool ProcessWindowHandles(IntPtr hWnd, IntPtr lParam)
		{
			int processID;
			GetWindowThreadProcessId(hWnd, out processID); 
			if(processID == lParam.ToInt32())
			{
				hWndActiveWindow = hWnd;
				// Returning false stops the enumeration at the first top-level window that belongs
				// to the process.
				return false;
			}
			//continue until a valid process is found
			return true; 
		}
	}
}
