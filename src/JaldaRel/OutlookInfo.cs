/*
 * Detects the installed Outlook from the registry, the executable's version resource and its
 * side-by-side manifest, and caches each result in a static nullable field. Version comes from the
 * CurVer ProgID value. Path resolves the COM local server through the native registry API and, on
 * 64-bit Windows, may record bitness as a side effect. Bitness, IsInstalled, the minor version
 * parts and the manifest methods all build on Version and Path. A null cache field means not yet
 * determined, and Reset clears them; failed lookups are logged and reported as 0, null, false or
 * DefaultPath rather than thrown. It also edits the manifest's execution level and common-controls
 * dependency, and lists add-in registrations from the current-user and machine hives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

using Microsoft.Win32;

using System.Xml;

using JaldaRel.IO;

namespace JaldaRel
{
    internal static class OutlookInfo
    {
        /// <summary>
        /// Category name passed to Log.InfoFormat1 by LogInfo.
        /// </summary>
        private const string MODULENAME = "OutlookInfo";

        #region Nested Types

        /// <summary>
        /// Windows registry access masks passed as samDesired to RegOpenKeyEx. Path combines
        /// QueryValue with at most one WOW64 flag, which picks the 32-bit or 64-bit registry view
        /// instead of the view the process would get by default.
        /// </summary>
        [Flags]
        private enum RegSAM : int
        {
            Read = 0x20019,
            Write = 0x20006,
            Execute = 0x20019,
            AllAccess = 0xF003F,

            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKeys = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,

            WOW64_32Key = 0x0200,
            WOW64_64Key = 0x0100,
            WOW64_Res = 0x0300,
        }

        /// <summary>
        /// Registry location an add-in entry was read from: the current-user hive, or the 32-bit or
        /// 64-bit view of the local-machine hive. The numeric values also break ties when add-ins
        /// are sorted by key, so CU comes before LM32 and LM32 before LM64.
        /// </summary>
        public enum ERegRoot
        {
            CU = 0,
            LM32 = 1,
            LM64 = 2,
        }

        /// <summary>
        /// Sequential layout mirrors the native structure so the kernel32 imports below can fill it
        /// by reference; field order and widths must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_INFO
        {
            public UInt16 wProcessorArchitecture;
            public UInt16 wReserved;
            public UInt32 dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public UInt32 dwNumberOfProcessors;
            public UInt32 dwProcessorType;
            public UInt32 dwAllocationGranularity;
            public UInt16 wProcessorLevel;
            public UInt16 wProcessorRevision;
        }

        /// <summary>
        /// Member names are spelled exactly like the manifest's level attribute values, so
        /// SetManifestProps writes them with ToString and the MANIFEST_EXECLEVEL_* strings match
        /// them when reading.
        /// </summary>
        public enum EManifestExecLevel
        {
            asInvoker = 0,
            highestAvailable = 1,
            requireAdministrator = 2,
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Level attribute strings, matched case-insensitively by
        /// Manifest_GetRequestedExecutionLevel.
        /// </summary>
        private const string MANIFEST_EXECLEVEL_ASINVOKER = "asInvoker";
        private const string MANIFEST_EXECLEVEL_HIGHEST = "highestAvailable";
        private const string MANIFEST_EXECLEVEL_ADMIN = "requireAdministrator";

        /// <summary>
        /// Identify the common-controls dependentAssembly. Manifest_GetComctlDependencyNode matches
        /// on the name, or on the token when no name is given, and SetManifestProps writes both
        /// when it creates the dependency.
        /// </summary>
        private const string MANIFEST_COMCTL_NAME = "Microsoft.Windows.Common-Controls";
        private const string MANIFEST_COMCTL_TOKEN = "6595b64144ccf1df";

        private const string MANIFEST_NS1 = "urn:schemas-microsoft-com:asm.v1"; // для assemblyIdentity
        private const string MANIFEST_NS3 = "urn:schemas-microsoft-com:asm.v3"; // для requestedExecutionLevel и dependentAssembly

        /// <summary>
        /// Relative key under HKCU or HKLM whose subkeys are the add-in registrations read by
        /// GetAddinsSettings; AddinSettings.RegPath appends an entry's key to it.
        /// </summary>
        public const String REG_ADDINS_PATH = @"Software\Microsoft\Office\Outlook\Addins";

        /// <summary>
        /// Predefined root handles for the native registry calls. The unchecked int cast allows
        /// values above int.MaxValue, and new IntPtr(int) sign-extends them in a 64-bit process,
        /// which gives the handle value Windows uses there.
        /// </summary>
        private static IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        private static IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        private static IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));

        /// <summary>
        /// Log assigned by callers through the Log property; m_logDummy is the lazily created
        /// fallback returned while it is null.
        /// </summary>
        private static Log m_log = null;
        private static Log m_logDummy = null;

        /// <summary>
        /// Cached version parts, where null means not read yet. Version fills m_pnVersion, and
        /// ReadFullVersion fills the other three together.
        /// </summary>
        private static int? m_pnVersion = null;
        private static int? m_pnVersionMinor = null;
        private static int? m_pnVersionBuild = null;
        private static int? m_pnVersionPrivate = null;

        /// <summary>
        /// Cached 32 or 64. It may be set by Bitness, as a side effect of Path, or by
        /// SetOutlookInfo4DEBUG.
        /// </summary>
        private static int? m_pnBitness = null;

        /// <summary>
        /// Cached full path to the executable. Only a non-empty resolved path is stored, so a
        /// failed lookup is retried on the next Path call.
        /// </summary>
        private static string m_sPath = null;

        /// <summary>
        /// Cached click-to-run answer, shared by every IsOutlookClick2Run call whatever version is
        /// passed.
        /// </summary>
        private static bool? m_pbClick2Run = null;

        /// <summary>
        /// Returned by Path when the full path cannot be resolved; callers compare Path against it
        /// to tell an unknown location from a real one.
        /// </summary>
        public const String DefaultPath = "OUTLOOK.EXE";

        #endregion

        #region Imports

        /// <summary>
        /// GetNativeSystemInfo reports the machine's real processor architecture even to a 32-bit
        /// process under WOW64, while GetSystemInfo reports the architecture the process sees.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32.dll")]
        private static extern void GetSystemInfo(ref SYSTEM_INFO lpSystemInfo);


        /// <summary>
        /// These imports use the default ANSI character set, so string arguments are marshalled as
        /// ANSI and the A entry points are bound; Path therefore reads returned data with
        /// Marshal.PtrToStringAnsi. Each call returns 0 on success and a Win32 error code
        /// otherwise.
        /// </summary>
        [DllImport("Advapi32.dll")]
        private static extern Int32 RegOpenKeyEx(
            IntPtr hKey,
            String lpSubKey,
            UInt32 ulOptions,
            Int32 samDesired,
            out IntPtr phkResult);

        [DllImport("Advapi32.dll")]
        private static extern Int32 RegCloseKey(IntPtr hKey);

        /// <summary>
        /// lpData is a caller-allocated unmanaged buffer. lpcbData carries the buffer size in and
        /// the number of bytes written out, so it must be reset before the buffer is reused.
        /// </summary>
        [DllImport("Advapi32.dll")]
        private static extern Int32 RegQueryValueEx(
            IntPtr hKey,
            String lpValueName,
            Int32 lpReserved,
            ref UInt32 lpType,
            IntPtr lpData,
            ref UInt32 lpcbData);

        #endregion

        #region Reset
        /// <summary>
        /// Clears every cached detection result so the next property read queries the registry and
        /// file again; the assigned Log is kept.
        /// </summary>
        public static void Reset()
        {
            m_pnVersion = null;
            m_pnVersionMinor = null;
            m_pnVersionBuild = null;
            m_pnVersionPrivate = null;
            m_pnBitness = null;
            m_sPath = null;
            m_pbClick2Run = null;
        }

        /// <summary>
        /// Overrides cached values for testing. A null argument leaves that field as it is, so this
        /// cannot clear a value; Reset does that. Because Version and Bitness check their caches
        /// first, an override set here takes precedence over detection until Reset.
        /// </summary>
        internal static void SetOutlookInfo4DEBUG(int? pnVersion, int? pnBitness = null, bool? pbClick2Run = null)
        {
            if (pnVersion != null)
                m_pnVersion = new int?(pnVersion.Value);

            if (pnBitness != null)
                m_pnBitness = new int?(pnBitness.Value);

            if (pbClick2Run != null)
                m_pbClick2Run = new bool?(pbClick2Run.Value);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// True, if version and bitness are detected
        /// </summary>
        public static bool IsInstalled
        {
            // Both Version and Bitness must be known. Bitness stays 0 while Version is 0, so a
            // failure of either makes this false.
            get
            {
                return (Version != 0 && (Bitness == 32 || Bitness == 64));
            }
        }

        /// <summary>
        /// Reads main part of version number
        /// </summary>
        /// <seealso cref="MinorVersion"/>
        public static int Version
        {
            get
            {
                // Only a successful parse is cached. A missing key or value returns 0 without
                // caching, so the registry is read again on the next call.
                if (m_pnVersion == null)
                {
                    RegistryKey rkCurVer = null;
                    try
                    {
                        rkCurVer = Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CurVer", false);
                        if (rkCurVer == null)
                            return 0;

                        string svalue = (string)rkCurVer.GetValue(null);
                        if (string.IsNullOrEmpty(svalue))
                            return 0;

                        // The version is the number after the last dot of the ProgID. For example,
                        // "Outlook.Application.16" has its last dot at index 19, the substring is
                        // "16" and the result is 16.
                        int l_nPointPos = svalue.LastIndexOf('.');

                        // No dot, or a dot at the very end, leaves nothing to parse; the exception
                        // is caught below, logged, and 0 is returned.
                        if (l_nPointPos == -1 || l_nPointPos == svalue.Length - 1)
                            throw new Exception("nvalue is not exists");

                        svalue = svalue.Substring(l_nPointPos + 1);
                        // int.Parse throws on a non-numeric suffix, which also ends in the catch
                        // and returns 0.
                        m_pnVersion = int.Parse(svalue);
                    }
                    catch (Exception e)
                    {
                        Log.Error("OutlookInfo.Version", e);

                        return 0;
                    }
                    finally
                    {
                        if (rkCurVer != null)
                            rkCurVer.Close();
                    }
                }
                // Non-null here, because every failure path above returns before reaching this
                // line.
                return m_pnVersion.Value;
            }
        }

        /// <summary>
        /// Специальное определение Outlook 365 - как Click2Run Outlook 2016.
        /// Дополнительная проверка DisplayVersion
        /// </summary>
        public static bool VersionIsO365
        {
            get
            {
                //макс версия отсюда: https://technet.microsoft.com/en-us/library/office-client-version-history(v=office.15).aspx
                if (Version != 16 || !IsOutlookClick2Run())
                    return false;

                // Only major version 16 installed as click-to-run reaches this check; the answer
                // then depends on which product OfficeInfo reports for that installation.
                return OfficeInfo.C2ROffice16Version == OfficeInfo.EOffice16Version.Office365;
            }
        }

        /// <summary>
        /// Возвращает год-релиз Outlook
        /// </summary>
        public static int VersionYear
        {
            get
            {
                // Maps the major version to its release year. 13 has no case, so it falls through
                // like 0 or anything below 9, and yields 0 because it is not above 16.
                switch (Version)
                {
                    case (9):
                        return 2000;

                    case (10):
                        return 2002;

                    case (11):
                        return 2003;

                    case (12):
                        return 2007;

                    case (14):
                        return 2010;

                    case (15):
                        return 2013;

                    case (16):
                        // Version 16 is shared by several releases. Only a click-to-run install
                        // that OfficeInfo reports as Office2019 gives 2019; every other version-16
                        // install, Office365 included, gives 2016.
                        if(IsOutlookClick2Run() && OfficeInfo.C2ROffice16Version == OfficeInfo.EOffice16Version.Office2019)
                            return 2019;

                        return 2016;
                }

                // Unlisted versions up to 16 (for example 0 when not installed, or 13) return 0;
                // any higher version returns 2016.
                if (Version <= 16)
                    return 0;

                return 2016;
            }
        }


        /// <summary>
        /// Reads minor version from full version
        /// </summary>
        /// <seealso cref="Version"/>
        public static int MinorVersion
        {
            get
            {
                // ReadFullVersion fills all three parts at once. If it fails they stay null, 0 is
                // returned, and the read is retried on every access.
                if (m_pnVersionMinor == null)
                    ReadFullVersion();

                return m_pnVersionMinor ?? 0;
            }
        }

        /// <summary>
        /// Reads build version from full version
        /// </summary>
        public static int BuildVersion
        {
            get
            {
                if (m_pnVersionBuild == null)
                    ReadFullVersion();

                return m_pnVersionBuild ?? 0;
            }
        }

        /// <summary>
        /// Reads ProductPrivatePart or FilePrivatePart from full version, if first is zero
        /// </summary>
        public static int PrivateVersion
        {
            get
            {
                if (m_pnVersionPrivate == null)
                    ReadFullVersion();

                return m_pnVersionPrivate ?? 0;
            }
        }

        /// <summary>
        /// Fills the minor, build and private parts from the version resource of the file at Path.
        /// They are cleared first, so a failure leaves all three null. Nothing is read unless
        /// IsInstalled holds. If Path still falls back to DefaultPath, GetVersionInfo is given that
        /// bare file name, and any exception is logged with the parts left null.
        /// </summary>
        private static void ReadFullVersion()
        {
            m_pnVersionMinor = null;
            m_pnVersionBuild = null;
            m_pnVersionPrivate = null;
            try
            {
                if (IsInstalled)
                {
                    FileVersionInfo l_fvi = FileVersionInfo.GetVersionInfo(Path);
                    m_pnVersionMinor = l_fvi.ProductMinorPart;
                    m_pnVersionBuild = l_fvi.ProductBuildPart;
                    // A zero product private part falls back to the file private part. For
                    // example, product version 16.0.4266.0 with file version 16.0.4266.1001 gives
                    // 1001.
                    m_pnVersionPrivate = (l_fvi.ProductPrivatePart != 0 ?
                                            l_fvi.ProductPrivatePart :
                                            l_fvi.FilePrivatePart);
                }
            }
            catch (Exception e)
            {
                Log.Error("OutlookInfo.GetOutlookVersionFull", e);
            }
        }

        /// <summary>
        /// True, if outlook.exe is running
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                Mutex mtxRN = null;
                try
                {
                    // Whether Outlook is running is inferred from whether a named mutex exists.
                    // Opening it either succeeds or is denied when the mutex exists, so both count
                    // as running. Only WaitHandleCannotBeOpenedException, raised when no such
                    // mutex exists, means not running; other errors are logged and reported as not
                    // running.
                    mtxRN = Mutex.OpenExisting("_outlook_mutex_");
                    return true;
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return true;
                }
                catch (Exception e)
                {
                    Log.Error("OutlookInfo.IsRunning", e);
                    return false;
                }
                finally
                {
                    // The handle is closed in every case; only the mutex's existence matters, and
                    // it is never waited on.
                    if (mtxRN != null)
                        mtxRN.Close();
                }
            }
        }

        /// <summary>
        /// Outlook.exe path from registry or "OUTLOOK.EXE"
        /// </summary>
        public static String Path
        {
            get
            {
                // Resolution runs only while no path is cached. It reads the CLSID of the
                // Outlook.Application ProgID, then the default value of that class's LocalServer32
                // key, which holds the executable path.
                if (String.IsNullOrEmpty(m_sPath))
                {
                    String localPath = "";
                    IntPtr buf = IntPtr.Zero;
                    UInt32 bufSize = 0;
                    UInt32 x = 0;

                    Int32 error;

                    IntPtr hkey_outlook = IntPtr.Zero;
                    IntPtr hkey_outlook_clsid = IntPtr.Zero;
                    try
                    {
                        // Opens HKCR\Outlook.Application\CLSID with query rights only. A nonzero
                        // result skips everything, and Path falls back to DefaultPath.
                        error = RegOpenKeyEx(HKEY_CLASSES_ROOT, "Outlook.Application\\CLSID", 0, (Int32)RegSAM.QueryValue, out hkey_outlook);

                        if (error == 0)
                        {
                            // One 1024-byte unmanaged buffer is reused for both queries and freed
                            // in finally.
                            buf = Marshal.AllocHGlobal(1024);
                            bufSize = 1024;
                            x = 0;

                            // An empty value name reads the key's default value. bufSize comes
                            // back as the byte count including the terminating zero, so more than
                            // 1 means a non-empty string.
                            if ((RegQueryValueEx(hkey_outlook, "", 0, ref x, buf, ref bufSize) == 0) && (bufSize > 1))
                            {
                                // The ProgID key is closed here and the handle variable is reused
                                // for the LocalServer32 key, so finally closes whichever key is
                                // still open.
                                RegCloseKey(hkey_outlook);
                                hkey_outlook = IntPtr.Zero;

                                // Builds the relative key CLSID\<value read>\LocalServer32 from
                                // the ANSI string left in the buffer.
                                string sPath = "CLSID\\" + Marshal.PtrToStringAnsi(buf) + "\\LocalServer32";

                                int nBitness = 0;
                                // A 32-bit OS has a single registry view, so bitness is not
                                // decided here; Bitness later sets 32 for that case.
                                if (!Environment.Is64BitOperatingSystem)
                                {
                                    error = RegOpenKeyEx(HKEY_CLASSES_ROOT, sPath, 0, (Int32)RegSAM.QueryValue, out hkey_outlook);
                                }
                                else
                                {
                                    // The 32-bit view is tried first, and if LocalServer32 exists
                                    // there Outlook is taken as 32-bit. Otherwise the 64-bit view
                                    // is tried, and success there means 64-bit. If both views hold
                                    // the class, the 32-bit answer wins.
                                    error = RegOpenKeyEx(HKEY_CLASSES_ROOT, sPath, 0, (Int32)RegSAM.QueryValue | (Int32)RegSAM.WOW64_32Key, out hkey_outlook);
                                    if (error == 0)
                                    {
                                        nBitness = 32;
                                    }
                                    else
                                    {
                                        error = RegOpenKeyEx(HKEY_CLASSES_ROOT, sPath, 0, (Int32)RegSAM.QueryValue | (Int32)RegSAM.WOW64_64Key, out hkey_outlook);
                                        if (error == 0)
                                        {
                                            nBitness = 64;
                                        }
                                    }
                                    // An existing value, such as one set by SetOutlookInfo4DEBUG,
                                    // is not overwritten.
                                    if (nBitness != 0 && !m_pnBitness.HasValue)
                                        m_pnBitness = new Nullable<int>(nBitness);
                                }

                                if (error == 0)
                                {
                                    // Restores the buffer size, because the first query replaced
                                    // it with the byte count of the CLSID string.
                                    bufSize = 1024;
                                    x = 0;

                                    if ((RegQueryValueEx(hkey_outlook, "", 0, ref x, buf, ref bufSize) == 0) && (bufSize > 1))
                                    {
                                        localPath = Marshal.PtrToStringAnsi(buf);
                                        // GetFullPath turns the stored value into an absolute,
                                        // normalized path. An exception here is logged by the
                                        // catch below, and the path stays unresolved.
                                        localPath = System.IO.Path.GetFullPath(localPath);
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from marshalling or GetFullPath are logged, and the handle
                        // and buffer are still released in finally.
                        Log.Error("GetOutlookPath", e);
                    }

                    finally
                    {
                        if (buf != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(buf);
                            buf = IntPtr.Zero;
                        }

                        if (hkey_outlook != IntPtr.Zero)
                        {
                            RegCloseKey(hkey_outlook);
                            hkey_outlook = IntPtr.Zero;
                        }
                    }

                    // Only a non-empty result is cached, so a failed lookup is repeated on the
                    // next call.
                    if (!String.IsNullOrEmpty(localPath))
                        m_sPath = localPath;
                }

                if (String.IsNullOrEmpty(m_sPath))
                    return DefaultPath;

                return m_sPath;
            }
        }

        public static string DefaultPstPath
        {
            get
            {
                // Combines the per-user local application data folder with Microsoft\Outlook;
                // nothing checks that the folder exists.
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Outlook");
            }
        }

        public static string DefaultPstPath2010
        {
            get
            {
                // Combines the user's Documents folder (SpecialFolder.Personal) with "Outlook
                // Files"; nothing checks that the folder exists.
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Outlook Files");
            }
        }

        /// <summary>
        /// Путь к модулю "учетные записи и почта" файла MLCFG32.CPL: Check for mlcfg32.cpl exists?
        /// path: C:\Program Files (x86)\MICROSOFT OFFICE\Office15
        /// path: C:\Program Files (x86)\Common Files\MICROSOFT SHARED\office16
        /// </summary>
        public static String MailCplPath
        {
            get
            {
                //DirectoryNotFoundException, ArgumentNullException, ArgumentException, ArgumentException, InvalidOperationException

                try
                {
                    String path = Path;

                    // Without a resolved full path there is no directory to look in, so the
                    // control panel file is reported missing.
                    if (path == DefaultPath)
                        return null;

                    //dir may be disabled due to empty Path
                    path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), "MLCFG32.CPL");

                    // The path is returned only when MLCFG32.CPL sits in the same directory as the
                    // executable.
                    if (!File.Exists(path))
                        return null;

                    return path;
                }
                catch (Exception e)
                {
                    Log.Error("OutlookInfo.MailCplPath", e);
                    return null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Разрядность Outlook (32 или 64), 0 если не определена
        /// </summary>
        public static int Bitness
        {
            get
            {
                // Bitness is resolved only once Version is known; until then 0 is returned and
                // nothing is cached. A 32-bit OS can only run 32-bit Outlook, so 32 is cached
                // directly.
                if (m_pnBitness == null && Version != 0)
                {
                    if (!Environment.Is64BitOperatingSystem)
                    {
                        m_pnBitness = 32;
                    }
                    else
                    {
                        // Reading Path can set m_pnBitness as a side effect, from the registry
                        // view that holds the COM server, which is why the cache is checked again
                        // right after.
                        String path = Path;

                        if (m_pnBitness == null)
                        {

                            RegistryKey rkRoot = null;
                            try
                            {
                                // Fallback reads the Bitness value under
                                // HKLM\Software\Microsoft\Office\<major>.0\Outlook. For version 16
                                // that is Software\Microsoft\Office\16.0\Outlook.
                                String skey = string.Format(@"Software\Microsoft\Office\{0}.0\Outlook", Version.ToString());
                                rkRoot = Registry.LocalMachine.OpenSubKey(skey, false);
                                if (rkRoot != null)
                                {
                                    string sbitness = (string)rkRoot.GetValue("Bitness");
                                    // "x64" in any letter case gives 64, and any other non-empty
                                    // text gives 32. A missing or empty value leaves the cache
                                    // null, so 0 is returned and the lookup is repeated on the
                                    // next call.
                                    if (!string.IsNullOrEmpty(sbitness))
                                        m_pnBitness = string.Compare(sbitness, "x64", true) == 0 ? 64 : 32;
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Error("OutlookInfo.GetBitness", e);
                            }
                            finally
                            {
                                if (rkRoot != null)
                                    rkRoot.Close();
                            }
                        }
                    }
                }

                return (m_pnBitness == null) ? 0 : m_pnBitness.Value;
            }
        }

        public static bool IsOutlookClick2Run(int nOutlookVersion = 0)
        {
            // A zero argument means the detected Version.
            if (nOutlookVersion == 0)
                nOutlookVersion = Version;
                
            // Versions below 14 are answered false without reading or filling the cache.
            if(nOutlookVersion < 14)
                return false;

            // The result is computed once and then reused for every later call, even one that
            // passes a different version.
            if (m_pbClick2Run == null)
            {
                bool b = false;

                String skey = string.Format(@"Software\Microsoft\Office\{0}.0\Common\InstallRoot\Virtual", nOutlookVersion);
                // Checks the 32-bit HKLM view and, on a 64-bit OS, also the 64-bit view, under
                // ...\<version>.0\Common\InstallRoot\Virtual. It stops as soon as one view holds a
                // non-empty VirtualOutlook value; a failing view is logged with its index and the
                // next one is tried.
                for (int i = 1, nEnd = Environment.Is64BitOperatingSystem ? 2 : 1; i <= nEnd && !b; i++)
                {
                    RegistryKey rkRoot = null, rkExec = null;
                    String stest = null;
                    try
                    {
                        if (i == 1)
                            rkRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                        else if (i == 2)
                            rkRoot = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                        else
                            throw new Exception("assert544");

                        rkExec = rkRoot.OpenSubKey(skey, false);
                        if (rkExec != null)
                        {
                            stest = (String)rkExec.GetValue("VirtualOutlook");
                            b = !string.IsNullOrEmpty(stest);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("OutlookInfo.IsOutlookClick2Run", e, i.ToString());
                    }
                    finally
                    {
                        if(rkRoot != null)
                            rkRoot.Close();
                        if(rkExec != null)
                            rkExec.Close();
                    }
                }

                // Cached even when false, including when every view failed with an exception.
                m_pbClick2Run = b;
            }

            return m_pbClick2Run.Value;
        }

        /// <summary>
        /// Проверяет по Manifest-файлу наличию необходимости в библиотеке Microsoft.Windows.Common-Controls.dll. Возвращает null, если Path==DefaultPath или файл манифеста не найден
        /// </summary>
        public static bool? HasComCtlDependency
        {
            get
            {
                // Returns null when Outlook is not detected or its full path is unknown. Otherwise
                // it returns false when the manifest is missing or unreadable, and else whether
                // the common-controls dependency is present.
                if (!IsInstalled)
                    return null;

                if (Path == DefaultPath) // Полный путь к outlook.exe неизвестен
                    return null;

                EManifestExecLevel eExecLevel;
                bool bDependencyComCtl = false;
                return GetManifestProps(out eExecLevel, out bDependencyComCtl)
                        ? bDependencyComCtl : false;
            }
        }

        #region Outlook.manifest file - get/set
        public static bool GetManifestProps(out EManifestExecLevel eExecLevel, out bool bComCtlDependency)
        {
            // The outputs start at the values that apply without a manifest, and every false
            // return leaves them at those values.
            eExecLevel = EManifestExecLevel.asInvoker;
            bComCtlDependency = false;
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // A null resolver keeps XmlDocument from fetching external entities or DTDs while
                // loading.
                xDoc.XmlResolver = null;
                XmlNode nodeAsm = null;
                EManifestExecLevel? eManifestExecLevel = null;

                // With only the bare default name there is no known manifest location, so nothing
                // is read.
                if (Path == DefaultPath) // Полный путь к outlook.exe неизвестен
                    return false;

                if (!File.Exists(Path + ".manifest"))
                    return false;

                xDoc.Load(Path + ".manifest");
                // Takes the first top-level node named assembly, compared case-insensitively on
                // the full name including any prefix. The XML declaration and top-level comments
                // fail the name test and are skipped.
                foreach (XmlNode node in xDoc.ChildNodes)
                {
                    if (string.Compare(node.Name, "assembly", true) == 0)
                    {
                        nodeAsm = node;
                        break;
                    }
                }
                if (nodeAsm == null || !nodeAsm.HasChildNodes)
                    return false; // Нет ни одного конфигурационного свойства. Значит применяются все настройки по умолчанию.

                // A manifest without a recognized requestedExecutionLevel keeps asInvoker in the
                // output but still returns true.
                eManifestExecLevel = Manifest_GetRequestedExecutionLevel(nodeAsm);
                if (eManifestExecLevel != null)
                    eExecLevel = eManifestExecLevel.Value;

                bComCtlDependency = (Manifest_GetComctlDependencyNode(nodeAsm) != null);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error("OutlookInfo.GetManifestProps", ex);
                eExecLevel = EManifestExecLevel.asInvoker;
                bComCtlDependency = false;
                return false;
            }
        }

        /// <summary>
        /// A null argument leaves that setting as it is, and true is returned when nothing had to
        /// change. The manifest beside the executable is loaded if it has a non-empty assembly
        /// element; otherwise a new one is built. The requested changes are applied, and the file
        /// is written only if something changed, with the previous file renamed to .bak.
        /// </summary>
        public static bool SetManifestProps(EManifestExecLevel? peExecLevel, bool? pbDependencyComCtl)
        {
            try
            {
                String fileName = Path + ".manifest";
                bool bManifestxists = false;
                XmlDocument xDoc = null;
                XmlNode nodeAsm = null;
                bool bSaveNewManifest = false;

                // Nothing is read or written unless Outlook is detected and its full path is
                // resolved.
                if (!IsInstalled)
                    return false;

                if (Path == DefaultPath) // Полный путь к outlook.exe неизвестен
                    return false;

                if (!File.Exists(fileName))
                {
                    bManifestxists = false;
                }
                else
                {
                    try
                    {
                        xDoc = new XmlDocument();
                        xDoc.XmlResolver = null;
                        xDoc.Load(fileName);

                        foreach (XmlNode node in xDoc.ChildNodes)
                        {
                            if (string.Compare(node.Name, "assembly", true) == 0)
                            {
                                nodeAsm = node;
                                break;
                            }
                        }
                        bManifestxists = (nodeAsm != null) && nodeAsm.HasChildNodes;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("OutlookInfo.SetManifestProps", ex);
                        bManifestxists = false;
                    }
                    // An unreadable manifest, or one whose assembly element is missing or empty,
                    // is dropped and rebuilt from scratch below; the old file is still renamed to
                    // .bak before the new one is saved.
                    if (!bManifestxists)
                    {
                        xDoc = null;
                        nodeAsm = null;
                    }
                }

                if (!bManifestxists) // Формируем новый файл .manifest
                {
                    XmlProcessingInstruction instrXml = null;
                    XmlElement elemAssemblyIdentity = null, elemDescription = null;

                    // The fresh document contains only the declaration, an assembly root in the
                    // asm.v1 namespace with manifestVersion 1.0, an assemblyIdentity and a
                    // description.
                    xDoc = new XmlDocument();
                    instrXml = xDoc.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"");
                    xDoc.AppendChild(instrXml);

                    nodeAsm = xDoc.CreateNode(XmlNodeType.Element, "assembly", MANIFEST_NS1);
                    ((XmlElement)nodeAsm).SetAttribute("manifestVersion", "1.0");
                    xDoc.AppendChild(nodeAsm);

                    //<assemblyIdentity type="win32" name="outlook" version="1.0.0.0" processorArchitecture="*"/>
                    elemAssemblyIdentity = (XmlElement)xDoc.CreateNode(XmlNodeType.Element, "assemblyIdentity", MANIFEST_NS1);
                    elemAssemblyIdentity.SetAttribute("processorArchitecture", "*");
                    elemAssemblyIdentity.SetAttribute("type", "win32");
                    elemAssemblyIdentity.SetAttribute("name", "outlook");
                    elemAssemblyIdentity.SetAttribute("version", "1.0.0.0");
                    nodeAsm.AppendChild(elemAssemblyIdentity);

                    //<description>Microsoft Office Outlook</description>
                    elemDescription = (XmlElement)xDoc.CreateNode(XmlNodeType.Element, "description", MANIFEST_NS1);
                    elemDescription.InnerText = "Microsoft Office Outlook";
                    nodeAsm.AppendChild(elemDescription);

                    // A new manifest is always written, even when no requested setting changes it.
                    bSaveNewManifest = true;

                    // A new manifest always gets an execution level, asInvoker unless another was
                    // requested, so its trustInfo block is always present.
                    if (peExecLevel == null)
                        peExecLevel = EManifestExecLevel.asInvoker;
                }

                if (peExecLevel != null)
                {
                    XmlNode nodeTrustInfo = null, nodeSecurity = null, nodeRequestedPrivileges = null, nodeReqExecLevel = null;
                    // Returns the current level plus whichever nodes of the trustInfo, security,
                    // requestedPrivileges, requestedExecutionLevel chain already exist. Missing
                    // nodes come back null and are created below. A level attribute that is
                    // missing or unrecognized gives null, so the level is rewritten.
                    EManifestExecLevel? eCurExecLevel = Manifest_GetRequestedExecutionLevel(nodeAsm, out nodeTrustInfo, out nodeSecurity, out nodeRequestedPrivileges, out nodeReqExecLevel);

                    // Если уровень уже тот же - нет необходимости изменять.
                    if (eCurExecLevel == null || eCurExecLevel.Value != peExecLevel.Value)
                    {
                        string sNs = null;

                        // Ищем или создаем необходимые ассоциированные узлы:
                        // <trustInfo xmlns="urn:schemas-microsoft-com:asm.v3">
                        // <security>
                        // <requestedPrivileges>
                        // <requestedExecutionLevel level="asInvoker" uiAccess="false" />
                        // </requestedPrivileges>
                        // </security>
                        // </trustInfo>
                        if (nodeTrustInfo != null)
                        {
                            // Reuses the existing trustInfo's namespace so the new child elements
                            // match it; a new trustInfo gets the asm.v3 namespace.
                            sNs = nodeTrustInfo.NamespaceURI;
                        }
                        else
                        {
                            sNs = MANIFEST_NS3;
                            nodeTrustInfo = xDoc.CreateNode(XmlNodeType.Element, "trustInfo", sNs);
                            nodeAsm.AppendChild(nodeTrustInfo);
                        }
                        if (nodeSecurity == null)
                        {
                            nodeSecurity = xDoc.CreateNode(XmlNodeType.Element, "security", sNs);
                            nodeTrustInfo.AppendChild(nodeSecurity);
                        }
                        if (nodeRequestedPrivileges == null)
                        {
                            nodeRequestedPrivileges = xDoc.CreateNode(XmlNodeType.Element, "requestedPrivileges", sNs);
                            nodeSecurity.AppendChild(nodeRequestedPrivileges);
                        }
                        // An existing requestedExecutionLevel keeps its other attributes, and only
                        // its level is replaced, for example with "requireAdministrator" from the
                        // enum name. A newly created one also gets uiAccess="false".
                        if (nodeReqExecLevel != null)
                        {
                            ((XmlElement)nodeReqExecLevel).SetAttribute("level", peExecLevel.Value.ToString());
                        }
                        else
                        {
                            nodeReqExecLevel = xDoc.CreateNode(XmlNodeType.Element, "requestedExecutionLevel", sNs);
                            nodeRequestedPrivileges.AppendChild(nodeReqExecLevel);
                            ((XmlElement)nodeReqExecLevel).SetAttribute("uiAccess", "false");
                            ((XmlElement)nodeReqExecLevel).SetAttribute("level", peExecLevel.Value.ToString());
                            //<requestedExecutionLevel level="asInvoker" uiAccess="false"/> - пишется при сохранении
                        }

                        bSaveNewManifest = true;
                    }
                }

                if (pbDependencyComCtl != null)
                {
                    // nodeDep is the matching assemblyIdentity, or null when the manifest has no
                    // common-controls dependency.
                    XmlElement nodeDep = (XmlElement)Manifest_GetComctlDependencyNode(nodeAsm);

                    // Compares the wanted state with the current one as 1 or 0. For example, true
                    // wanted with nodeDep null gives 1 against 0, so the dependency is added;
                    // equal values mean there is nothing to do.
                    if ((pbDependencyComCtl.Value ? 1 : 0) != (nodeDep == null ? 0 : 1))
                    {
                        XmlNode nodeParent = null, node = null;
                        if (nodeDep == null)
                        {
                            // Создаем необходимые ассоциированные узлы:
                            // < dependency>
                            // <dependentAssembly>
                            // <assemblyIdentity type = "win32" name = "Microsoft.Windows.Common-Controls" version = "6.0.0.0" processorArchitecture = "*" publicKeyToken = "6595b64144ccf1df" language = "*" />
                            // </dependentAssembly>
                            // </dependency>
                            nodeParent = xDoc.CreateNode(XmlNodeType.Element, "dependency", MANIFEST_NS1);
                            // A new dependency is always appended as its own dependency element in
                            // the asm.v1 namespace, not merged into an existing one.
                            nodeAsm.AppendChild(nodeParent);
                            node = xDoc.CreateNode(XmlNodeType.Element, "dependentAssembly", MANIFEST_NS1);
                            nodeParent.AppendChild(node);

                            nodeDep = (XmlElement)xDoc.CreateNode(XmlNodeType.Element, "assemblyIdentity", MANIFEST_NS1);
                            nodeDep.SetAttribute("type", "win32");
                            nodeDep.SetAttribute("name", MANIFEST_COMCTL_NAME);
                            nodeDep.SetAttribute("version", "6.0.0.0");
                            nodeDep.SetAttribute("processorArchitecture", "*");
                            nodeDep.SetAttribute("publicKeyToken", MANIFEST_COMCTL_TOKEN);
                            nodeDep.SetAttribute("language", "*");
                            node.AppendChild(nodeDep);
                        }
                        else
                        {
                            // опустошаем <dependentAssembly>
                            node = nodeDep.ParentNode;
                            // Removal works upward: first the matching assemblyIdentity, then its
                            // dependentAssembly if that is left empty, then the dependency element
                            // if it is empty too. Other assemblies declared in the same blocks
                            // therefore survive.
                            node.RemoveChild(nodeDep);
                            nodeDep = null;

                            // и <dependency>
                            if (!node.HasChildNodes)
                            {
                                nodeParent = node.ParentNode;
                                nodeParent.RemoveChild(node);
                                node = null;

                                // и все блоки dependency
                                if (!nodeParent.HasChildNodes)
                                {
                                    // The dependency element is a direct child of nodeAsm, because
                                    // Manifest_GetComctlDependencyNode only searches there, so it
                                    // can be removed from nodeAsm.
                                    nodeAsm.RemoveChild(nodeParent);
                                    nodeParent = null;
                                }
                            }
                        }

                        bSaveNewManifest = true;
                    }
                }

                if (bSaveNewManifest)
                {
                    // Saving first renames the current manifest to .bak, replacing any older .bak,
                    // and then writes the new document. sStep records the stage reached, so the
                    // log shows which stage failed.
                    bool bBackupExists = false;
                    string sStep = string.Empty;
                    string sBackupFile = fileName + ".bak";
                    try
                    {
                        if (File.Exists(fileName))
                        {
                            if (File.Exists(sBackupFile))
                            {
                                sStep = "DeletingBackup";
                                File.Delete(sBackupFile);
                            }
                            sStep = "Backup";
                            File.Move(fileName, fileName + ".bak");
                            bBackupExists = true;
                        }
                        sStep = "Saving";
                        xDoc.Save(fileName);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("OutlookInfo.SetManifestProps." + sStep, ex);
                        try
                        {
                            // Restores only when the rename succeeded: a partly written manifest
                            // is deleted and the backup is moved back under the original name.
                            if (bBackupExists)
                            {
                                if (File.Exists(fileName))
                                    File.Delete(fileName); // Не удалось сохранить - возвращаем backup как есть.
                                File.Move(fileName + ".bak", fileName);
                            }
                        }
                        catch (Exception ex2)
                        {
                            Log.Error("OutlookInfo.SetManifestProps.RestoreBak", ex2);
                        }
                        // Any save failure returns false, even when the backup was restored.
                        return false;
                    }
                }

                // Reached after a successful save or when no change was needed; the .bak of the
                // previous manifest is left in place.
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("OutlookInfo.SetManifestProps", ex);
                return false;
            }
        }

        /// <summary>
        /// Ищет внутри nodeAssembly подструктуру с конфигурационными параметрами "По выполнению с повышением".
        /// </summary>
        private static EManifestExecLevel? Manifest_GetRequestedExecutionLevel(XmlNode nodeAssembly)
        {
            // Discards the located nodes; GetManifestProps needs only the level.
            XmlNode nodeTrInfo = null, nodeSec = null, nodeReqPriv = null, nodeReqExecLvl = null;
            return Manifest_GetRequestedExecutionLevel(nodeAssembly, out nodeTrInfo, out nodeSec, out nodeReqPriv, out nodeReqExecLvl);
        }

        /// <summary>
        /// Ищет внутри nodeAssembly подструктуру с конфигурационными параметрами "По выполнению с повышением" и возвращает найденные узлы в параметрах.
        /// </summary>
        private static EManifestExecLevel? Manifest_GetRequestedExecutionLevel(XmlNode nodeAssembly, out XmlNode nodeTrustInfo, out XmlNode nodeSecurity, out XmlNode nodeRequestedPrivileges, out XmlNode nodeRequestedExecutionLevel)
        {
            // The outputs are reset first, so a caller sees null for every level of the chain that
            // is not found.
            nodeTrustInfo = null;
            nodeSecurity = null;
            nodeRequestedPrivileges = null;
            nodeRequestedExecutionLevel = null;

            // Walks assembly, trustInfo, security, requestedPrivileges and requestedExecutionLevel
            // by case-insensitive name, ignoring trustInfo elements with no children. The first
            // element with a recognized level ends the search, so the out nodes then belong to
            // that chain. If no level is recognized, the search continues and the outs hold the
            // last nodes met at each depth.
            foreach (XmlNode node in nodeAssembly.ChildNodes)
            {
                if (node.HasChildNodes && string.Compare(node.Name, "trustInfo", true) == 0)
                {
                    nodeTrustInfo = node;
                    foreach (XmlNode nodeSrv in node.ChildNodes)
                    {
                        if (string.Compare(nodeSrv.Name, "security", true) == 0)
                        {
                            nodeSecurity = nodeSrv;
                            foreach (XmlNode nodePrv in nodeSrv.ChildNodes)
                            {
                                if (string.Compare(nodePrv.Name, "requestedPrivileges", true) == 0)
                                {
                                    nodeRequestedPrivileges = nodePrv;
                                    foreach (XmlNode nodeEx in nodePrv.ChildNodes)
                                    {
                                        XmlNode xAttr = null;
                                        String sLvl = null;
                                        if (string.Compare(nodeEx.Name, "requestedExecutionLevel", true) == 0)
                                        {
                                            nodeRequestedExecutionLevel = nodeEx;
                                            // The level attribute is read by its unprefixed name,
                                            // and its value is matched ignoring case, so
                                            // "RequireAdministrator" still gives
                                            // requireAdministrator.
                                            xAttr = nodeEx.Attributes.GetNamedItem("level");
                                            sLvl = (xAttr == null) ? null : xAttr.InnerText;

                                            if (!string.IsNullOrEmpty(sLvl))
                                            {
                                                if (string.Compare(sLvl, MANIFEST_EXECLEVEL_ASINVOKER, true) == 0)
                                                {
                                                    return EManifestExecLevel.asInvoker;
                                                }
                                                else if (string.Compare(sLvl, MANIFEST_EXECLEVEL_HIGHEST, true) == 0)
                                                {
                                                    return EManifestExecLevel.highestAvailable;
                                                }
                                                else if (string.Compare(sLvl, MANIFEST_EXECLEVEL_ADMIN, true) == 0)
                                                {
                                                    return EManifestExecLevel.requireAdministrator;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Ищет внутри nodeAssembly подструктуру с конфигурационными параметрами (связи с Microsoft.Windows.Common-Controls.dll).
        /// </summary>
        private static XmlNode Manifest_GetComctlDependencyNode(XmlNode nodeAssembly)
        {
            // Searches dependency, then dependentAssembly, then assemblyIdentity by
            // case-insensitive name, skipping empty dependency and dependentAssembly elements. It
            // returns the first matching assemblyIdentity.
            foreach (XmlNode node in nodeAssembly.ChildNodes)
            {
                if (node.HasChildNodes && string.Compare(node.Name, "dependency", true) == 0)
                {
                    foreach (XmlNode nodeSrv in node.ChildNodes)
                    {
                        if (string.Compare(nodeSrv.Name, "dependentAssembly", true) == 0 && nodeSrv.HasChildNodes)
                        {
                            foreach (XmlNode nodePrv in nodeSrv.ChildNodes)
                            {
                                if (string.Compare(nodePrv.Name, "assemblyIdentity", true) == 0)
                                {
                                    XmlNode xattrName = nodePrv.Attributes.GetNamedItem("name");
                                    XmlNode xattrToken = nodePrv.Attributes.GetNamedItem("publicKeyToken");
                                    string sName = (xattrName == null) ? null : xattrName.InnerText;
                                    string sToken = (xattrToken == null) ? null : xattrToken.InnerText;
                                    // A name attribute decides alone: another assembly's name
                                    // skips the entry even if its token matches. Only when the
                                    // name is absent or empty does a matching publicKeyToken,
                                    // compared ignoring case, identify the entry.
                                    if (!string.IsNullOrEmpty(sName))
                                    {
                                        if (string.Compare(sName, MANIFEST_COMCTL_NAME, true) != 0)
                                            continue;

                                        return nodePrv;
                                    }
                                    else if (!string.IsNullOrEmpty(sToken) && string.Compare(sToken, MANIFEST_COMCTL_TOKEN, true) == 0)
                                    {
                                        return nodePrv;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        #region OutlookMessageFactory & OutlookImpExpMailMsg & OutlookObjJaldaRel Support
        /// <summary>
        /// Log for OutlookImpExpMailMsg, OutlookMessageFactory, and other OutlookObjJaldaRel
        /// </summary>
        public static Log Log
        {
            // Readable only inside this class; callers can only assign it. While no log is
            // assigned, a dummy log is created once and reused, so logging calls never need a null
            // check.
            private get
            {
                if (m_log != null)
                    return m_log;

                if (m_logDummy == null)
                    m_logDummy = Log.CreateDummyLog();

                return m_logDummy;
            }
            set
            {
                m_log = value;
            }
        }

        /// <summary>
        /// When Outlook is not detected, only that fact is logged. Otherwise running state,
        /// version, bitness and path are logged, and each property runs its own detection if its
        /// value is not cached.
        /// </summary>
        public static void LogInfo()
        {
            if (!IsInstalled)
            {
                Log.InfoFormat1(MODULENAME, "\n\tInstalled\t= false");
                return;
            }
            Log.InfoFormat1(MODULENAME, "\n\tIsInstalled\t= true\n\tIsRunning\t= {0}\n\tVersion\t\t= {1}\n\tBitness\t\t= {2}\n\tPath\t\t= \"{3}\"", (IsRunning ? "true" : "false"), Version, Bitness, Path);
        }
        #endregion

        #region Addins & RegistryKeys
        /// <summary>
        /// Настройки надстройки Outlook, прочитанные из реестра.
        /// </summary>
        public class AddinSettings
        {
            /// <summary>
            /// The hive and view the entry was read from. Together with RegKey it identifies the
            /// entry, as ToString shows in the form CU\&lt;key&gt;.
            /// </summary>
            public ERegRoot RegRoot
            {
                get;
                private set;
            }

            /// <summary>
            /// Значение подкодуля * в {RegRoot}\Software\Microsoft\Office\Outlook\Addins\*
            /// </summary>
            public string RegKey
            {
                get;
                private set;
            }

            /// <summary>
            /// Полный путь до ключа, например Software\\Microsoft\\Office\\Outlook\\Addins\\DuplicateRemover
            /// </summary>
            public string RegPath
            {
                // Built on each read from the constant and RegKey; RegRoot is not part of it.
                get { return REG_ADDINS_PATH + "\\" + RegKey; }
            }

            /// <summary>
            /// Данные FriendlyName из ключа
            /// </summary>
            public string FriendlyName
            {
                get;
                private set;
            }

            /// <summary>
            /// Данные Description из ключа
            /// </summary>
            public string Description
            {
                get;
                private set;
            }

            /// <summary>
            /// Данные LoadBehavior из ключа
            /// </summary>
            public int? LoadBehavior
            {
                get;
                private set;
            }

            /// <summary>
            /// True when none of FriendlyName, Description or LoadBehavior was present as a value
            /// of the expected type; RegKey does not count.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return (FriendlyName == null && Description == null && LoadBehavior == null);
                }
            }

            /// <summary>
            /// Treats RegKey as a ProgID and looks up its in-process server in the 32-bit class
            /// registry view, or the 64-bit view when b64 is true. The entry's own RegRoot does not
            /// affect which view is used.
            /// </summary>
            public string GetInprocServer32(bool b64)
            {
                return AddinSettings_GetInprocServer32(b64, RegKey);
            }

            public override string ToString()
            {
                return string.Format(@"{0}\{1}", RegRoot.ToString(), RegKey);
            }

            /// <summary>
            /// The properties have private setters, so an instance is fixed after construction.
            /// </summary>
            public AddinSettings(ERegRoot root, string key, string friendlyName, string description, int? loadBehavior)
            {
                RegRoot = root;
                RegKey = key;
                FriendlyName = friendlyName;
                Description = description;
                LoadBehavior = loadBehavior;
            }
        }


        /// <summary>
        /// Возвращает список надстроек Outlook, зарегистрированных в реестре
        /// </summary>
        public static List<AddinSettings> GetAddinsSettings(ERegRoot? peRoot = null, bool bSortByKey = false)
        {
            List<AddinSettings> ret = new List<AddinSettings>();
            ERegRoot[] eRoots = null;
            // With no root given, reads the current-user hive plus the local-machine view that
            // matches Outlook's bitness: LM64 for 64-bit, and LM32 otherwise, including when
            // bitness is 0.
            if (peRoot != null)
                eRoots = new ERegRoot[] { peRoot.Value };
            else
                eRoots = new ERegRoot[] { ERegRoot.CU, (Bitness == 64) ? ERegRoot.LM64 : ERegRoot.LM32 };

            for (int i = 0; i < eRoots.Length; i++)
            {
                ERegRoot eRoot = eRoots[i];
                // For CU, rkCU holds the Addins key directly. For the LM roots, rkLM holds the
                // base key of the chosen view and rkCU its Addins subkey. All three are closed in
                // finally.
                RegistryKey rkLM = null, rkCU = null, rkCmdsSection = null;
                try
                {
                    switch (eRoot)
                    {
                        case ERegRoot.CU:
                            rkCU = Registry.CurrentUser.OpenSubKey(REG_ADDINS_PATH, false);
                            break;
                        case ERegRoot.LM32:
                            rkLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                            rkCU = rkLM.OpenSubKey(REG_ADDINS_PATH, false);
                            break;
                        case ERegRoot.LM64:
                            // The 64-bit view is opened only on a 64-bit OS; elsewhere LM64 yields
                            // no entries.
                            if (Environment.Is64BitOperatingSystem)
                            {
                                rkLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                                rkCU = rkLM.OpenSubKey(REG_ADDINS_PATH, false);
                            }
                            break;

                        default:
                            // ERegRoot has three members, so this branch is reached only for a
                            // value cast from another integer; it is logged and yields no entries.
                            Log.Assert(false, "OutlookInfo.GetAddinsSettings", "eRoot");
                            break;
                    }

                    if (rkCU != null)
                    {
                        // Each subkey name is one add-in, and a subkey that cannot be opened is
                        // skipped.
                        string[] addins = rkCU.GetSubKeyNames();
                        for (int j = 0, nmax = addins == null ? 0 : addins.Length; j < nmax; j++)
                        {
                            string addin_key = addins[j];
                            rkCmdsSection = rkCU.OpenSubKey(addin_key, false);
                            if (rkCmdsSection != null)
                            {
                                string sFriendlyName = rkCmdsSection.GetValue("FriendlyName") as string;
                                string sDescription = rkCmdsSection.GetValue("Description") as string;
                                object objLoadBehavior = rkCmdsSection.GetValue("LoadBehavior");
                                // LoadBehavior is kept only when stored as a DWORD, which arrives
                                // as a boxed int. A string or other type gives null; for example,
                                // a REG_SZ "3" is not parsed.
                                int? nLoadBehavior = (objLoadBehavior != null && (objLoadBehavior is int)) ? (int?)(int)objLoadBehavior : null;

                                // Entries from different roots are not merged, so an add-in
                                // registered in both CU and LM appears twice.
                                ret.Add(new AddinSettings(eRoot, addin_key, sFriendlyName, sDescription, nLoadBehavior));

                                rkCmdsSection.Close();
                                rkCmdsSection = null;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure in one root is logged with that root's name, and the loop moves
                    // on; entries already added from that root stay in the list.
                    Log.Error("OutlookInfo.GetAddinsSettings", e, eRoot.ToString());
                }
                finally
                {
                    if (rkCmdsSection != null)
                        rkCmdsSection.Close();
                    if (rkCU != null)
                        rkCU.Close();
                    if (rkLM != null)
                        rkLM.Close();
                }
            }

            // ret is never null here, and sorting is skipped for zero or one entry.
            if (bSortByKey && ret != null && ret.Count > 1)
                ret.Sort(GetAddinsSettings_CmpByKey);

            return ret;
        }

        /// <summary>
        /// Orders by RegKey using a case-sensitive, culture-aware comparison, then by the ERegRoot
        /// value. For the same key, CU (0) therefore precedes LM32 (1) and LM64 (2).
        /// </summary>
        private static int GetAddinsSettings_CmpByKey(AddinSettings x, AddinSettings y)
        {
            int nRetVal = string.Compare(x.RegKey, y.RegKey, false);
            if (nRetVal == 0)
                nRetVal = ((int)x.RegRoot) - ((int)y.RegRoot);

            return nRetVal;
        }

        /// <summary>
        /// Reads the default value of HKCR\&lt;progId&gt;\CLSID, then the default value of
        /// HKCR\CLSID\&lt;that value&gt;\InprocServer32, in the requested registry view. Any
        /// missing step returns null, and exceptions are logged with the view name and also give
        /// null.
        /// </summary>
        private static string AddinSettings_GetInprocServer32(bool b64, string progId)
        {
            RegistryKey rkBase = null, rkClsid = null, rkInproc = null;
            try
            {
                string s = null;

                if (!b64)
                {
                    rkBase = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry32);
                }
                else
                {
                    // A 32-bit OS has no 64-bit view, so a 64-bit lookup returns null.
                    if (!Environment.Is64BitOperatingSystem)
                        return null;
                    else
                        rkBase = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
                }

                rkClsid = rkBase.OpenSubKey(string.Format(@"{0}\CLSID", progId), false);
                if (rkClsid == null)
                    return null; // Not Found

                s = rkClsid.GetValue(null) as String;
                if (string.IsNullOrEmpty(s))
                    return null; // Not Found

                rkInproc = rkBase.OpenSubKey(string.Format(@"CLSID\{0}\InprocServer32", s), false);
                if (rkInproc == null)
                    return null; // Not Found

                // The default value of InprocServer32, or null if it is absent or not a string.
                return rkInproc.GetValue(null) as String; // Not Found or Found
            }
            catch (Exception e)
            {
                Log.Error("OutlookInfo.AddinSettings_GetInprocServer32", e, (b64 ? "x64" : "x86"));
            }
            finally
            {
                // Keys are disposed in finally, so the early null returns release them as well as
                // the found case.
                if (rkInproc != null)
                    rkInproc.Dispose();
                if (rkClsid != null)
                    rkClsid.Dispose();
                if (rkBase != null)
                    rkBase.Dispose();
            }
            return null;
        }


        #endregion
    }
}
