using System;
using System.Runtime.InteropServices;

using System.DirectoryServices;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace ActionMan
{
    /// <summary>
    /// All state lives in static fields, so every caller in the process shares one loaded flag and
    /// one detected version.
    /// </summary>
    static class IISmanager
    {

        /// <summary>
        /// In IIS6 each value maps to an AuthFlags bit (Anonymous 1, Windows 4); in IIS7 and later
        /// each maps to the enabled property of its own authentication section.
        /// </summary>
        public enum AuthMode { Anonymous, Windows };

		  /// <summary>
		  /// VDirName names both the application and its pool. With CatchExceptions true, which is
		  /// the default, any failure is swallowed and the method returns normally, including a
		  /// failed Init or an existing application; pass false to receive the exception.
		  /// </summary>
		  public static void AddWebApplication(string VDirName, string VDirPath, bool CatchExceptions = true) 
		  { 
			  try
			  {
				  // Init runs here so the version fields are set before the existence check and
				  // the dispatchers below switch on them.
				  if (!Init())
				  {
					  //Error!
					  throw new Exception("IIS init failed");
				  }

				  // In IIS6 existence is judged by AppFriendlyName; in IIS7 and later by the
				  // application path with its leading slashes removed.
				  if (VDirExists(VDirName))
				  {
					  throw new Exception("This web application is already exists. Delete it first.");
				  }
				  //Предварительное удаление (на случай, если приложение уже есть)
				  DeleteApp(VDirName); 
				  // Both delete results are ignored, so a failed or no-op delete still lets
				  // creation go ahead.
				  DeleteAppPool(VDirName);

				  //Создание приложения в IIS
				  if (!(CreateVDir(VDirName, VDirPath) && CreateAppPool(VDirName) && AssignVDirToAppPool(VDirName, VDirName)))
				  {
					  //Ошибка
					  throw new Exception("Error creating application.");
				  }
			  }
			  catch (Exception)
			  {
				  // A bare throw rethrows the original exception with its stack trace intact.
				  if (!CatchExceptions)
					  throw;
			  }
		  }
		  #region Приватные свойства.
		  /// <summary>
		  /// The site id used by every site lookup, fixed at 1. It must stay declared above
		  /// IIS6AppsRoot: static initializers run in textual order, and that initializer reads
		  /// SiteId.Value.
		  /// </summary>
		  static readonly Lazy<uint> SiteId = new Lazy<uint>(() => { return 1; });
	  
		  /// <summary>
		  /// The web service node whose WebSvcExtRestrictionList IIS6AllowASPNET40 edits.
		  /// </summary>
		  static readonly string IIS6Root = "IIS://Localhost/W3SVC";
		  /// <summary>
		  /// Parent node under which IIS6 pools are created and deleted by name.
		  /// </summary>
		  static readonly string IIS6PoolsRoot = "IIS://Localhost/W3SVC/AppPools";
		  static readonly string IIS6AppsRoot = string.Format("IIS://Localhost/W3SVC/{0}/Root", SiteId.Value);
		  /// <summary>
		  /// Configuration path for IIS7 and later; it serves as the section path and as the
		  /// CommitPath of each admin manager.
		  /// </summary>
		  static readonly string IIS7Root = "MACHINE/WEBROOT/APPHOST";
	  	
		  /// <summary>
		  /// Set by Init; once true, later Init calls return at once without reading the registry
		  /// again.
		  /// </summary>
		  static bool IISLoaded = false;
		  /// <summary>
		  /// Stays -1 until GetIISVersion reads a value; each version dispatcher switches on this
		  /// field.
		  /// </summary>
		  static int IISMajorVersion = -1;
		  static int IISMinorVersion = -1;
		  #endregion
	  	
		  public static string MessageInitError = "Cannot find Internet Information Services or unsupported version.";
		  /// <summary>
		  /// Read-only views of the state Init fills; before a successful Init they read false and
		  /// the version reads -1.
		  /// </summary>
		  public static bool Loaded
		  {
			  get
			  {
				  return IISLoaded;
			  }
		  }
		  public static int MajorVersion
		  {
			  get
			  {
				  return IISMajorVersion;
			  }
		  }
		  public static int MinorVersion
		  {
			  get
			  {
				  return IISMinorVersion;
			  }
		  }
		
		
		  /// <summary>
		  /// Accepts major versions 6 through 10 inclusive; a missing registry key leaves -1 and
		  /// fails the check. A failure is not cached, so the next call reads the registry again.
		  /// </summary>
		  public static bool Init()
		  {
			  if (IISLoaded)
				  return true;
			
			  GetIISVersion();
			
			  if (IISMajorVersion < 6  || IISMajorVersion > 10)
			  {
				  IISLoaded = false;
				  ProgramLib.TraceLine("IIS initialization error. IIS Version {0}", IISMajorVersion.ToString());
			  }
			  else
			  {
				  IISLoaded = true;
				  ProgramLib.TraceLine("IIS initialization done. IIS Version {0}", IISMajorVersion.ToString());
			  }
			
			  return IISLoaded;
			
		  }

		  /// <summary>
		  /// Reads MajorVersion and MinorVersion from HKLM\Software\Microsoft\InetStp, each
		  /// defaulting to -1 when absent. The int casts need DWORD values; any other type throws,
		  /// the exception is traced, and a field not yet assigned keeps its previous value.
		  /// </summary>
		  static void GetIISVersion()
		  {
              ProgramLib.TraceLine("Getting IIS version:");

			  try
			  {
				  using (RegistryKey localKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\InetStp"))
				  {
					  if (localKey != null)
					  {
						  // key exists
						  IISMajorVersion = (int)localKey.GetValue("MajorVersion", -1);
						  IISMinorVersion = (int)localKey.GetValue("MinorVersion", -1);
						  // "Done." is traced only when both values were found.
						  if (IISMajorVersion != -1 && IISMinorVersion != -1)
                              ProgramLib.TraceLine("Done.");
					  }
					  else
					  {
                          ProgramLib.TraceLine("Cannot find IIS version info. Done.");
					  }                                        
				  }
			  }
			  catch( Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in GetIISVersion with the following exception: \n" + ex.Message);
			  }
		  }

		  /// <summary>
		  /// Versions 7 to 10 share the AppHost path; any other value, including -1 before Init, is
		  /// traced and returns false. The other public dispatchers below follow the same pattern.
		  /// </summary>
		  public  static   bool  IISAllowASPNET40()
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6AllowASPNET40();
				  case 7:
				  case 8:
				  case 9:
				  case 10:
					  return IIS7AllowASPNET40();
				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return false;
			  }
		  }

		  /// <summary>
		  /// Both branches add an application with a root directory mapped to physicalPath; only
		  /// the IIS6 branch also moves the directory's script maps to ASP.NET 4.0.
		  /// </summary>
		  public static   bool  CreateVDir(string vDirName, string physicalPath)
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6CreateVDir(vDirName, physicalPath);
				  case 7:
				  case 8:
				  case 9:
				  case 10:
					  return IIS7CreateVDir(vDirName, physicalPath);					  
				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return false;
			  }
		  }

		  /// <summary>
		  /// Builds a fresh AuthFlags value from the pairs vDirModes[i] and Values[i], so any mode
		  /// not listed ends up cleared. Example: Anonymous true and Windows true give 1|4 = 5;
		  /// Windows true alone gives 4. Values must be at least as long as vDirModes, or the index
		  /// throws and is traced.
		  /// </summary>
		  static   bool   IIS6SetAuthMode(string appName, AuthMode[] vDirModes, bool[] Values)
		  {
			  string appPath = IIS6AppsRoot + "/" + appName;
			  ProgramLib.TraceLine(string.Format("Setting AuthMode to the application named {0}:", appName));
			  try
			  {
				  DirectoryEntry vDir = new DirectoryEntry(appPath);
				  // The node is bound lazily; a missing node throws here and lands in the catch.
				  if (vDir.SchemaClassName.EndsWith("VirtualDir"))
				  {
					  int authFlags = 0;
					  for (int i = 0; i < vDirModes.Length; i++)
					  {
						  switch (vDirModes[i])
						  {
							  case AuthMode.Anonymous:

								  int anonymousFlag = Values[i] ? 1 : 0;
								  authFlags = authFlags | anonymousFlag;
								  break;
							  case AuthMode.Windows:									 
								  
									  int windowsFlag = Values[i] ? 4 : 0;
									  authFlags = authFlags | windowsFlag;
									  break;
								  
							  default:
								  throw new Exception("Unexpected AuthMode");
						  }

					  }
					  // Writes index 0, replacing the single AuthFlags value.
					  vDir.Properties["AuthFlags"][0] = authFlags;
					  vDir.CommitChanges();
                      ProgramLib.TraceLine("Done.");
					  return true;
				  }
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "; only virtual directories can be assigned to application pools");
				  return false;
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// Unlike the IIS6 path, only the listed modes are changed and the other authentication
		  /// sections keep their settings. All edits are saved by one CommitChanges, so an
		  /// exception part way through writes none of them.
		  /// </summary>
		  static bool IIS7SetAuthMode(string appName, AuthMode[] vDirModes, bool[] Values)
		  {
			  ProgramLib.TraceLine(string.Format("Setting AuthMode to the application named {0}:", appName));
			  try
			  {
				  AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));

				  // Example: a site with id 1 named "Main" and app "shop" give
				  // MACHINE/WEBROOT/APPHOST/Main/shop. If no site has id SiteId, the name lookup
				  // throws into the catch.
				  string configPath = IIS7Root + "/" + IIS7FindDefaultSiteName(AdminMgr) + "/" + appName;

				
				  for (int i = 0; i < vDirModes.Length; i++)
				  {
					  switch (vDirModes[i])
					  {
						  case AuthMode.Anonymous:

							  AdminMgr.GetAdminSection("system.webServer/security/authentication/anonymousAuthentication", configPath).Properties["enabled"].Value = Values[i];

							  break;
						  case AuthMode.Windows:

							  AdminMgr.GetAdminSection("system.webServer/security/authentication/windowsAuthentication", configPath).Properties["enabled"].Value = Values[i];

							  break;
						  default:
							  throw new Exception("Unexpected AuthMode");
					  }

				  }

				  AdminMgr.CommitChanges();
                  ProgramLib.TraceLine("Done.");
				  return true;
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// vDirName is the application name directly under the site root in both branches.
		  /// </summary>
		  public static bool SetAuthMode(string vDirName, AuthMode[] vDirModes, bool[] Values)
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6SetAuthMode(vDirName, vDirModes, Values);
				  case 7:
				  case 8:
				  case 9:
				  case 10:
					  return IIS7SetAuthMode(vDirName, vDirModes, Values);					  
				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return false;
			  }
		  }

      /// <summary>
      /// Does not check IISMajorVersion; it always takes the AppHost path.
      /// </summary>
      public static  bool SetAppPoolPropValue(string appPoolName, string propName, string value)
      {
            return IIS7SetPropertyValue(appPoolName, propName, value);
      }

		  /// <summary>
		  /// The settings given to the new pool differ by branch; see IIS6CreateAppPool and
		  /// IIS7CreateAppPool.
		  /// </summary>
		  public static   bool  CreateAppPool(string appPoolName)
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6CreateAppPool(appPoolName);
				  case 7:
				  case 8:
				  case 9:
				  case 10:
					  return IIS7CreateAppPool(appPoolName);

				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return false;
			  }

		  }

		  /// <summary>
		  /// Does not create the pool; it only writes the pool name onto the app (AppPoolId in
		  /// IIS6, applicationPool in IIS7 and later).
		  /// </summary>
		  public static   bool  AssignVDirToAppPool(string appName, string appPoolName)
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6AssignVDirToAppPool(appName, appPoolName);
				  case 7:
				  case 8:
				  case 9:
				  case 10:
					  return IIS7AssignVDirToAppPool(appName, appPoolName);
				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return false;
			  }
		  }

		  /// <summary>
		  /// path and deletePool are used only by the IIS7 and later branch; IIS6 deletes the
		  /// single node named appName together with its subtree.
		  /// </summary>
		  public   static  bool  DeleteApp(string appName, string path = null, bool deletePool = false)
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6DeleteTree(IIS6AppsRoot + "/" + appName);
				  case 7:
				  case 8:
				  case 9:
				  case 10:
					  return IIS7DeleteApp(appName, path, deletePool);
				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return false;
			  }
		  }

		  /// <summary>
		  /// Both branches return true when no pool with that name exists.
		  /// </summary>
		  public static   bool  DeleteAppPool(string poolName)
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6DeleteTree(IIS6PoolsRoot + "/" + poolName);
				  case 7:
				  case 8:
				  case 9:
				  case 10:
					  return IIS7DeleteAppPool(poolName);
				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return false;
			  }
		  }

		  /// <summary>
		  /// Returns the names of apps whose root maps to physicalPath; an empty list stands for no
		  /// match, an unsupported version or a traced failure alike.
		  /// </summary>
		  public static   List<string>  GetVDirsList(string physicalPath)
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6GetVDirsList(physicalPath);
				  case 7:
				  case 8:
				  case 9:
				  case 10:
					  return IIS7GetVDirsList(physicalPath);
				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return new List<string>();
			  }
		  }

		  /// <summary>
		  /// false also covers unsupported versions and traced failures, so the result does not
		  /// tell an absent directory from a failed lookup.
		  /// </summary>
		  public   static bool  VDirExists(string vDirName)
		  {
			  switch (IISMajorVersion)
			  {
				  case 6:
					  return IIS6VDirExists(vDirName);
				  case 7:
				  case 8:
				  case 9:
				  case 10:
                    return IIS7VDirExists(vDirName);
				  default:
					  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Unsupported IIS version.\n");
					  return false;
			  }
		  }

		  /// <summary>
		  /// Compares the path of each application in the site with id SiteId, after stripping
		  /// leading slashes and trimming, ignoring case: "/Shop" matches "shop". A nested path
		  /// such as "/a/b" only matches the name "a/b".
		  /// </summary>
		  static   bool  IIS7VDirExists(string vDirName)
		  {
			  ProgramLib.TraceLine("Checking if virtual directory exists:");

			  try
			  {
				  AppHostAdminLibrary.AppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));

				  AdminMgr.CommitPath = IIS7Root;

				  AppHostAdminLibrary.IAppHostElement site = IIS7FindDefaultSite(AdminMgr);

				  AppHostAdminLibrary.IAppHostElementCollection collection = site.Collection;
				  for (int i = 0; i < collection.Count; i++)
				  {
					  if (collection[i].Properties["path"].StringValue.TrimStart('/').Trim().Equals(vDirName, StringComparison.OrdinalIgnoreCase))
						  return true;
				  }
                  ProgramLib.TraceLine("Done.");
				  return false;
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }

		  }

		  /// <summary>
		  /// Matches on AppFriendlyName, ignoring case, not on the metabase node name. A child with
		  /// no friendly name is passed over.
		  /// </summary>
		  static  bool  IIS6VDirExists(string vDirName)
		  {
			  // Only direct children of the Root node are examined; deeper directories are not.
			  ProgramLib.TraceLine("Checking if virtual directory exists:");
			  try
			  {
				  DirectoryEntry iisroot = new DirectoryEntry(IIS6AppsRoot);
				  // Requests secure authentication when binding to the metabase.
				  iisroot.AuthenticationType = AuthenticationTypes.Secure;
				  System.Collections.IEnumerator iisChildren = iisroot.Children.GetEnumerator();
				  iisChildren.Reset();

				  while (iisChildren.MoveNext())
				  {
					  DirectoryEntry iisPath = (DirectoryEntry)iisChildren.Current;
					  if (iisPath.Properties["AppFriendlyName"].Count > 0 && iisPath.Properties["AppFriendlyName"][0].ToString().Equals(vDirName, StringComparison.OrdinalIgnoreCase))
						  return true;
				  }
                  ProgramLib.TraceLine("Done.");
				  return false;
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// Compares each Root child's Path, whitespace-trimmed, with physicalPath stripped of
		  /// trailing backslashes, ignoring case. Example: "C:\Site\" becomes "C:\Site" and matches
		  /// a stored "C:\Site" but not a stored "C:\Site\". A matching child with no
		  /// AppFriendlyName throws, which is traced and ends the scan with the names found so far.
		  /// </summary>
		  static   List<string>  IIS6GetVDirsList(string physicalPath)
		  {
			  ProgramLib.TraceLine(string.Format("Searching virtual directory by path {0}:", physicalPath));
			  List<string> lResult = new List<string>();

			  // physicalPath must not be null: this trim runs before the try block, so a null
			  // throws to the caller.
			  physicalPath = physicalPath.TrimEnd(new char[] { '\\' });
			  try
			  {
				  DirectoryEntry iisroot = new DirectoryEntry(IIS6AppsRoot);
				  iisroot.AuthenticationType = AuthenticationTypes.Secure;
				  System.Collections.IEnumerator iisChildren = iisroot.Children.GetEnumerator();
				  iisChildren.Reset();
				  while (iisChildren.MoveNext())
				  {
					  DirectoryEntry iisPath = (DirectoryEntry)iisChildren.Current;
					  PropertyValueCollection propValue = iisPath.Properties["Path"];
					  if (propValue.Count > 0)
					  {
						  if (propValue[0].ToString().Trim().Equals(physicalPath, StringComparison.OrdinalIgnoreCase))
							  lResult.Add(iisPath.Properties["AppFriendlyName"][0].ToString());
					  }

				  }
                  ProgramLib.TraceLine("Done.");
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
			  }
			  return lResult;
		  }

		  /// <summary>
		  /// Looks only at the first virtual directory of each application in the site and compares
		  /// its physicalPath, untrimmed, with the trimmed argument, ignoring case. Applications
		  /// with no virtual directory are skipped; the name returned is the application path
		  /// without leading slashes.
		  /// </summary>
		  static   List<string>  IIS7GetVDirsList(string physicalPath)
		  {
			  ProgramLib.TraceLine(string.Format("Searching virtual directory by path {0}:", physicalPath));
			  List<string> lResult = new List<string>();
			  physicalPath = physicalPath.TrimEnd(new char[] { '\\' });
			  try
			  {
				  AppHostAdminLibrary.AppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));
				  AdminMgr.CommitPath = IIS7Root;

				  AppHostAdminLibrary.IAppHostElement site = IIS7FindDefaultSite(AdminMgr);

				  AppHostAdminLibrary.IAppHostElementCollection collection = site.Collection;
				  for (int i = 0; i < collection.Count; i++)
				  {
					  AppHostAdminLibrary.IAppHostElementCollection vdirs = collection[i].Collection;
					  if (vdirs.Count > 0)
					  {
						  string vDirName = collection[i].Properties["path"].StringValue.TrimStart('/').Trim();
						  if (vdirs[0].Properties["physicalPath"].StringValue.Equals(physicalPath, StringComparison.OrdinalIgnoreCase))
						  {
							  lResult.Add(vDirName);
						  }
					  }
				  }
                  ProgramLib.TraceLine("Done.");
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
			  }
			  return lResult;
		  }
		  /// <summary>
		  /// Creates the node under IIS6AppsRoot with fixed settings: script and read access,
		  /// AuthFlags 5 (Anonymous 1 plus Windows 4, as in IIS6SetAuthMode), pool DefaultAppPool
		  /// and default.aspx as default document. The friendly name equals the node name, which is
		  /// what IIS6VDirExists and IIS6GetVDirsList read.
		  /// </summary>
		  static  bool  IIS6CreateVDir(string vDirName, string physicalPath)
		  {
			  ProgramLib.TraceLine(string.Format("Creating virtual directory {0}/{1}, mapping the Root application to {2}:", IIS6AppsRoot, vDirName, physicalPath));
			  try
			  {
				  DirectoryEntry iisroot = new DirectoryEntry(IIS6AppsRoot);
				  iisroot.AuthenticationType = AuthenticationTypes.Secure;

				  string schemaClassName = iisroot.SchemaClassName;

				  if (schemaClassName.EndsWith("Server") || schemaClassName.EndsWith("VirtualDir"))
				  {
					  // The child class comes from the parent's class name with "Service" replaced
					  // by "VirtualDir"; a parent class ending in VirtualDir contains no
					  // "Service", so the child gets the parent's own class.
					  DirectoryEntry vDir = iisroot.Children.Add(vDirName, schemaClassName.Replace("Service", "VirtualDir"));
					  vDir.Properties["AccessScript"][0] = true;
					  vDir.Properties["AccessRead"][0] = true;
					  vDir.Properties["AuthFlags"][0] = 5;
					  vDir.Properties["HttpExpires"][0] = "D,0";
					  vDir.Properties["AnonymousPasswordSync"][0] = true;
					  vDir.Properties["AspEnableParentPaths"][0] = true;
					  vDir.Properties["DefaultDoc"][0] = "default.aspx";
					  vDir.Properties["EnableDefaultDoc"][0] = true;
					  vDir.Properties["AppPoolId"][0] = "DefaultAppPool";
					  vDir.Properties["AppFriendlyName"][0] = vDirName;
					  vDir.Properties["AppIsolated"][0] = 0;
					  vDir.Properties["Path"][0] = physicalPath;
					  vDir.Properties["AppRoot"][0] = "/LM" + IIS6AppsRoot.Substring(IIS6AppsRoot.IndexOf("/", "IIS://".Length)) + "/" + vDirName;
					  vDir.CommitChanges();
                      ProgramLib.TraceLine("Done.");
					  // Runs after the first commit; if the ASP.NET mapping throws, the directory
					  // stays created while the catch below returns false.
					  IIS6SetASPNetVersion(vDir, "4.0");
					  return true;
				  }
				  else
				  {
                      ProgramLib.TraceLine("Failed. A virtual directory can only be created in a site or virtual directory node.");
					  return false;
				  }
			  }
			  catch (Exception ex)
			  {
				  // This HRESULT only changes the trace text; both paths return false.
				  if (Marshal.GetHRForException(ex) == -2147024713)
                      ProgramLib.TraceLine("Already exists. Done.");
				  else
                      ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  
				  return false;
			  }
		  }

		  /// <summary>
		  /// Scans system.applicationHost/sites for the site whose id equals SiteId and returns
		  /// null when none matches, so callers that dereference the result throw into their own
		  /// catch blocks. The id is unboxed as uint to compare with SiteId.
		  /// </summary>
		  static   AppHostAdminLibrary.IAppHostElement  IIS7FindDefaultSite(AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr)
		  {
			  AppHostAdminLibrary.IAppHostElementCollection siteCollection = AdminMgr.GetAdminSection("system.applicationHost/sites", IIS7Root).Collection;
			  for (int i = 0; i < siteCollection.Count; i++)
			  {
				  AppHostAdminLibrary.IAppHostElement site = siteCollection[i];
				  if ((uint)site.GetPropertyByName("id").Value == SiteId.Value )
					  return site;
			  }

			  return null;
		  }

		  /// <summary>
		  /// Throws NullReferenceException when no site has id SiteId.
		  /// </summary>
		  static   string  IIS7FindDefaultSiteName(AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr)
		  {
			  return IIS7FindDefaultSite(AdminMgr).GetPropertyByName("name").StringValue;			 
		  }

		  /// <summary>
		  /// Edits each WebSvcExtRestrictionList entry that contains both "aspnet_isapi.dll" and
		  /// "v4.0", ignoring case, by replacing its first character with "1". Commits only when at
		  /// least one entry matched; otherwise returns false without writing.
		  /// </summary>
		  static  bool  IIS6AllowASPNET40()
		  {
			  try
			  {
				  ProgramLib.TraceLine("Allowing ASP.NET v4.0 in ASP:");
				  bool found = false;
				  DirectoryEntry iisroot = new DirectoryEntry(IIS6Root);
				  for (int i = 0; i < iisroot.Properties["WebSvcExtRestrictionList"].Count; i++)
				  {
					  string restriction = iisroot.Properties["WebSvcExtRestrictionList"][i].ToString();
					  if (restriction.ToLower().Contains("aspnet_isapi.dll") && restriction.ToLower().Contains("v4.0"))
					  {
						  iisroot.Properties["WebSvcExtRestrictionList"][i] = "1" + restriction.Substring(1);
						  found = true;
					  }
				  }

				  if (found)
				  {
					  iisroot.CommitChanges();
                      ProgramLib.TraceLine("Done.");
					  return true;
				  }
				  else
				  {
                      ProgramLib.TraceLine("Not found. Done.");
					  return false;
				  }

			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// Applies the same match to isapiCgiRestriction path values and sets allowed to true on
		  /// each match. An entry that was already allowed still counts as found, so true only
		  /// means a matching entry exists.
		  /// </summary>
		  static   bool  IIS7AllowASPNET40()
		  {
			  try
			  {
				  ProgramLib.TraceLine("Allowing ASP.NET v4.0 in ASP:");
				  AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));
				  AdminMgr.CommitPath = IIS7Root;
				  AppHostAdminLibrary.IAppHostElement isapiCgiRestrictionSection =
					  AdminMgr.GetAdminSection("system.webServer/security/isapiCgiRestriction", IIS7Root);
				  AppHostAdminLibrary.IAppHostElementCollection col = isapiCgiRestrictionSection.Collection;

				  AppHostAdminLibrary.IAppHostElement isapiElem = null;
				  bool found = false;
				  for (int i = 0; i < col.Count; i++)
				  {
					  isapiElem = col[i];
					  string path = isapiElem.Properties["path"].StringValue;
					  if (path.ToLower().Contains("aspnet_isapi.dll") && path.ToLower().Contains("v4.0"))
					  {
						  isapiElem.Properties["allowed"].Value = true;
						  found = true;
					  }
				  }

				  if (found)
				  {
					  AdminMgr.CommitChanges();
                      ProgramLib.TraceLine("Done.");
					  return true;
				  }
				  else
				  {
                      ProgramLib.TraceLine("Not found. Done.");
					  return false;
				  }
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }

		  }

		  /// <summary>
		  /// Builds an application with path "/" plus vDirName holding one virtual directory at "/"
		  /// mapped to physicalPath, inserts it at index 0 of the site, then enables anonymous and
		  /// Windows authentication at the new location. Everything is saved by a single
		  /// CommitChanges, so a failure before it writes nothing. No pool is set here;
		  /// AssignVDirToAppPool does that afterwards.
		  /// </summary>
		  static   bool  IIS7CreateVDir(string vDirName, string physicalPath)
		  {
			  ProgramLib.TraceLine(string.Format("Creating virtual directory {0}, mapping the Root application to {1}:", vDirName, physicalPath));

			  try
			  {
				  AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));
				  AdminMgr.CommitPath = IIS7Root;
				  AppHostAdminLibrary.IAppHostElement site = IIS7FindDefaultSite(AdminMgr);
				  AppHostAdminLibrary.IAppHostElement application = site.Collection.CreateNewElement("application");
				  application.Properties["path"].Value = "/" + vDirName;
				  AppHostAdminLibrary.IAppHostElementCollection vdirsCollection = application.Collection;
				  AppHostAdminLibrary.IAppHostElement vdir = vdirsCollection.CreateNewElement("virtualDirectory");
				  vdir.Properties["path"].Value = "/";
				  vdir.Properties["physicalPath"].Value = physicalPath;
				  vdirsCollection.AddElement(vdir, 0);
				  site.Collection.AddElement(application, 0);

				  string configPath = IIS7Root + "/" + IIS7FindDefaultSiteName(AdminMgr) + "/" + vDirName;
				  AdminMgr.GetAdminSection("system.webServer/security/authentication/anonymousAuthentication", configPath).Properties["enabled"].Value = true;
				  AdminMgr.GetAdminSection("system.webServer/security/authentication/windowsAuthentication", configPath).Properties["enabled"].Value = true;

				  AdminMgr.CommitChanges();
                  ProgramLib.TraceLine("Done.");
				  return true;
			  }
			  catch (Exception ex)
			  {
				  // As in IIS6CreateVDir, this HRESULT only changes the trace text.
				  if (Marshal.GetHRForException(ex) == -2147024713)
                      ProgramLib.TraceLine("Already exists. Done.");
				  else
                      ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);

				  return false;
			  }
		  }

		  /// <summary>
		  /// Creates an IIsApplicationPool child with fixed settings: rapid-fail protection off,
		  /// overlapping rotation disallowed, auto start on, queue length 65535, both memory limits
		  /// 1200 * 1024 = 1,228,800, and PeriodicRestartTime and IdleTimeout set to 0.
		  /// </summary>
		  static   bool  IIS6CreateAppPool(string appPoolName)
		  {
			  ProgramLib.TraceLine(string.Format("Creating application pool named {0}/{1}:", IIS6PoolsRoot, appPoolName));
			  try
			  {
				  if (IIS6PoolsRoot.EndsWith("/W3SVC/AppPools"))
				  {
					  DirectoryEntry appPools = new DirectoryEntry(IIS6PoolsRoot);
					  DirectoryEntry newPool = appPools.Children.Add(appPoolName, "IIsApplicationPool");
					  newPool.Properties["RapidFailProtection"][0] = false;
					  newPool.Properties["DisallowOverlappingRotation"][0] = true;
					  newPool.Properties["AppPoolAutoStart"][0] = true;
					  newPool.Properties["AppPoolQueueLength"][0] = 65535;
					  newPool.Properties["PeriodicRestartMemory"][0] = 1200 * 1024;
					  newPool.Properties["PeriodicRestartPrivateMemory"][0] = 1200 * 1024;
					  newPool.Properties["PeriodicRestartTime"][0] = 0;
					  newPool.Properties["IdleTimeout"][0] = 0;
					  newPool.Properties["AppPoolIdentityType"][0] = 2;					  
					  newPool.CommitChanges();
                      ProgramLib.TraceLine("Done.");
					  return true;
				  }
				  else
				  {
                      ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "; application pools can only be created in the */W3SVC/AppPools node.");
					  return false;
				  }
			  }
			  catch (Exception ex)
			  {
				  if (Marshal.GetHRForException(ex) == -2147024713)
                      ProgramLib.TraceLine("Already exists. Done.");
				  else
                      ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);

				  return false;
			  }
		  }

      /// <summary>
      /// propName is a slash path: each segment but the last names a child element and the last
      /// names the property. Example: "processModel/idleTimeout" walks to the processModel child
      /// and sets its idleTimeout to the string value. The pool is matched by exact, case-sensitive
      /// name; an unknown pool returns false, and any exception returns false without a trace.
      /// </summary>
      static bool IIS7SetPropertyValue(string appPoolName, string propName, string propValue)
      {
        ProgramLib.TraceLine(string.Format("Setting application pool named {0}/{1} property {2}", IIS7Root, appPoolName, propName));
        string[] propLevels = propName.Split('/');
            try
            {
                AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
                    Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));
                AdminMgr.CommitPath = IIS7Root;
                AppHostAdminLibrary.IAppHostElementCollection appPoolsCollection =
                    AdminMgr.GetAdminSection("system.applicationHost/applicationPools", IIS7Root).Collection;
                AppHostAdminLibrary.IAppHostElement appPool=null;
                for (int i = 0; i < appPoolsCollection.Count; i++)
                {
                    if ((string)appPoolsCollection[i].Properties["name"].Value == appPoolName)
                    {
                        appPool = appPoolsCollection[i];
                        break;
                    }
                }
                if (appPool == null)
                    return false;

                AppHostAdminLibrary.IAppHostElement prop = appPool;
                for (int i = 0; i < propLevels.Length-1; i++)
                {
                    prop = prop.ChildElements[propLevels[i]];
                }
                if (prop != null)
                {
                    prop.Properties[propLevels.Last()].Value = propValue;

                    AdminMgr.CommitChanges();
                }

                return true;
            }
            catch
            {
                return false;
            }
      }

      /// <summary>
      /// Adds an "add" element at index 0 of applicationPools with the Integrated pipeline, runtime
      /// v4.0, 32-bit apps enabled on 64-bit Windows, NetworkService identity, rapid-fail
      /// protection off and overlapping rotation disallowed. Nothing is written until
      /// CommitChanges.
      /// </summary>
      static  bool  IIS7CreateAppPool(string appPoolName)
		  {
			  ProgramLib.TraceLine(string.Format("Creating application pool named {0}/{1}:", IIS7Root, appPoolName));
			  try
			  {
				  AppHostAdminLibrary.AppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));
				  AdminMgr.CommitPath = IIS7Root;
				  AppHostAdminLibrary.IAppHostElementCollection appPoolsCollection =
					  AdminMgr.GetAdminSection("system.applicationHost/applicationPools", IIS7Root).Collection;
				  AppHostAdminLibrary.IAppHostElement newPool = appPoolsCollection.CreateNewElement("add");
				  newPool.Properties["name"].Value = appPoolName;
				  newPool.Properties["autoStart"].Value = true;
				  newPool.Properties["managedPipelineMode"].Value = "Integrated";
				  newPool.Properties["managedRuntimeVersion"].Value = "v4.0";
				  newPool.Properties["enable32BitAppOnWin64"].Value = true;
				  newPool.ChildElements["processModel"].Properties["identityType"].Value = "NetworkService";
				  newPool.ChildElements["failure"].Properties["rapidFailProtection"].Value = false;
				  newPool.ChildElements["recycling"].Properties["disallowOverlappingRotation"].Value = true;
		          
				  appPoolsCollection.AddElement(newPool, 0);
				  AdminMgr.CommitChanges();
                  ProgramLib.TraceLine("Done.");
				  return true;
			  }
			  catch (Exception ex)
			  {
				  if (Marshal.GetHRForException(ex) == -2147024713)
                      ProgramLib.TraceLine("Already exists. Done.");
				  else
                      ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);

				  return false;
			  }
		  }

		  /// <summary>
		  /// Finds the application whose path is exactly "/" plus appName, case-sensitive, in the
		  /// site with id SiteId, and writes appPoolName into its applicationPool attribute without
		  /// checking that the pool exists.
		  /// </summary>
		  static  bool  IIS7AssignVDirToAppPool(string appName, string appPoolName)
		  {
			  ProgramLib.TraceLine(string.Format("Assigning application {0} to the application pool named {1}:", appName, appPoolName));
			  try
			  {
				  AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));
				  AdminMgr.CommitPath = IIS7Root;
				  AppHostAdminLibrary.IAppHostElement site = IIS7FindDefaultSite(AdminMgr);

				  AppHostAdminLibrary.IAppHostElementCollection collection = site.Collection;
				  AppHostAdminLibrary.IAppHostElement app = null;
				  // found is tracked on its own because app still holds the last scanned element
				  // when no path matches.
				  bool found = false;
				  for (int i = 0; i < collection.Count; i++)
				  {
					  app = collection[i];
					  if ((string)app.Properties["path"].Value == "/" + appName) { found = true; break; }
				  }

				  if (!found)
				  {
                      ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "; application not found");
					  return false;
				  }

				  app.Properties["applicationPool"].Value = appPoolName;
				  AdminMgr.CommitChanges();
                  ProgramLib.TraceLine("Done.");
				  return true;
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// Opens the node directly by name under IIS6AppsRoot; a missing node throws when
		  /// SchemaClassName is read, and the error is traced.
		  /// </summary>
		  static   bool  IIS6AssignVDirToAppPool(string appName, string appPoolName)
		  {
			  string appPath = IIS6AppsRoot + "/" + appName;
			  ProgramLib.TraceLine(string.Format("Assigning application {0} to the application pool named {1}:", appPath, appPoolName));
			  try
			  {
				  DirectoryEntry vDir = new DirectoryEntry(appPath);
				  if (vDir.SchemaClassName.EndsWith("VirtualDir"))
				  {
					  vDir.Properties["AppPoolId"][0] = appPoolName;
					  vDir.CommitChanges();
                      ProgramLib.TraceLine("Done.");
					  return true;
				  }
				  else
				  {
                      ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "; only virtual directories can be assigned to application pools");
					  return false;
				  }
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// Removes only the first pool whose name matches exactly and case-sensitively;
		  /// CommitChanges runs and true is returned even when nothing matched.
		  /// </summary>
		  static   bool  IIS7DeleteAppPool(string poolName)
		  {
			  ProgramLib.TraceLine(string.Format("Deleting pool {0}:", poolName));
			  try
			  {
				  AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));
				  AdminMgr.CommitPath = IIS7Root;

				  AppHostAdminLibrary.IAppHostElement appPools = AdminMgr.GetAdminSection("system.applicationHost/applicationPools", IIS7Root);

				  for (int i = 0; i < appPools.Collection.Count; i++)
				  {
					  AppHostAdminLibrary.IAppHostProperty poolNameProp = appPools.Collection[i].GetPropertyByName("name");
					  if ((poolNameProp != null) && (poolNameProp.StringValue == poolName))
					  {
						  appPools.Collection.DeleteElement(i);
						  break;
					  }
				  }
				  AdminMgr.CommitChanges();
                  ProgramLib.TraceLine("Done.");
				  return true;
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// Deletes every app in the SiteId site whose path is "/" + appName, or whose root
		  /// physical path is the folder path or lies below it, ignoring case; a sibling folder
		  /// such as "C:\App2" is not inside "C:\App". Pools are removed only after the app
		  /// deletions are committed.
		  /// </summary>
		  static   bool  IIS7DeleteApp(string appName, string path = null, bool deletePool = false)
		  {
			  ProgramLib.TraceLine("Deleting app(s) by");
			  if (!string.IsNullOrEmpty(appName))
				  ProgramLib.TraceLine(string.Format("\tname: {0}:", appName));
			  if (!string.IsNullOrEmpty(path))
				  ProgramLib.TraceLine(string.Format("\tpath: {0}:", path));
			  // Pool names are gathered during the scan and deleted only after the app commit,
			  // through the version dispatcher.
			  List<string> poolNames = new List<string>();
			  try
			  {
				  AppHostAdminLibrary.IAppHostWritableAdminManager AdminMgr = (AppHostAdminLibrary.AppHostWritableAdminManager)
					  Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2B72133B-3F5B-4602-8952-803546CE3344")));
				  AdminMgr.CommitPath = IIS7Root;

				  AppHostAdminLibrary.IAppHostElement site = IIS7FindDefaultSite(AdminMgr);

				  for (int i = 0; i < site.Collection.Count; i++)
				  {
					  bool isPathContained = false;
					  AppHostAdminLibrary.IAppHostElement app = site.Collection[i];
					  // With path null only the name test applies; with appName null or empty only
					  // the path test applies.
					  if (path != null)
					  {
						  if (app.Collection.Count > 0)
						  {
							  AppHostAdminLibrary.IAppHostProperty PhysPathProp = app.Collection[0].GetPropertyByName("physicalPath");
							  if (PhysPathProp != null)
							  {
								  // Both sides get exactly one trailing backslash before the
								  // prefix test. Example: path "C:\App" becomes "C:\App\", and a
								  // physical path "C:\App\Sub" becomes "C:\App\Sub\" and matches.
								  if ((PhysPathProp.StringValue.TrimEnd('\\') + "\\").StartsWith(path.TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase))
									  isPathContained = true;
							  }
						  }
					  }

					  AppHostAdminLibrary.IAppHostProperty AppNameProp = app.GetPropertyByName("path");
					  if (AppNameProp != null)
					  {
						  // Unlike the path test, the name test is exact and case-sensitive.
						  if (((!string.IsNullOrEmpty(appName)) && (AppNameProp.StringValue == "/" + appName)) || isPathContained)
						  {
							  site.Collection.DeleteElement(i);
							  if (deletePool)
							  {
								  AppHostAdminLibrary.IAppHostProperty poolProp = app.GetPropertyByName("applicationPool");
								  if (poolProp != null)
									  poolNames.Add(poolProp.StringValue);
							  }
							  // Steps the index back because DeleteElement shifts the next
							  // application into slot i.
							  i--;
						  }
					  }
				  }

				  // One commit saves every deletion; if it throws, no pool is deleted.
				  AdminMgr.CommitChanges();

				  foreach (string poolName in poolNames)
				  {
					  // Pool deletion results are ignored; true is returned once the app deletions
					  // are committed.
					  DeleteAppPool(poolName);
				  }
                  ProgramLib.TraceLine("Done.");
				  return true;
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// Counts a missing node as success, both when Exists reports it absent and when the
		  /// delete throws DirectoryNotFoundException, so deleting twice still returns true.
		  /// </summary>
		  static   bool  IIS6DeleteTree(string metabasePath)
		  {
			  ProgramLib.TraceLine(string.Format("Deleting {0}:", metabasePath));
			  try
			  {
				  if (!DirectoryEntry.Exists(metabasePath))
				  {
                      ProgramLib.TraceLine("Entry not exists. Done.");
					  return true;
				  }

				  DirectoryEntry entry = new DirectoryEntry(metabasePath);
				  entry.DeleteTree();
				  entry.CommitChanges();
                  ProgramLib.TraceLine("Done.");
				  return true;
			  }
			  catch (System.IO.DirectoryNotFoundException)
			  {
				  // marking success because the directory could have already been deleted by the previous step.
                  ProgramLib.TraceLine("Done.");
				  return true;
			  }
			  catch (Exception ex)
			  {
                  ProgramLib.TraceLine("Failed in " + System.Reflection.MethodBase.GetCurrentMethod().Name + " with the following exception: \n" + ex.Message);
				  return false;
			  }
		  }

		  /// <summary>
		  /// Walks the subkeys of HKLM\SOFTWARE\Microsoft\ASP.NET and returns the DllFullPath of
		  /// the first whose full key name contains "ASP.NET\" plus Version. That makes Version a
		  /// prefix of the subkey name: "4.0" matches a subkey named "4.0.x". Returns an empty
		  /// string when the key is missing or nothing matches.
		  /// </summary>
		  static   string  GetASPNETPath(string Version)
		  {
			  
			  using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ASP.NET"))
			  if (key != null)
			  {
				  
				  string[] names = key.GetSubKeyNames();
				  foreach (string sname in names)
				  {
					  RegistryKey subKey = key.OpenSubKey(sname, false);
					  if (subKey.ToString().Contains(@"ASP.NET\" + Version))
					  {
						  object dllPath = subKey.GetValue("DllFullPath");
						  if (dllPath != null)
						  {
							  subKey.Close();
							  return dllPath.ToString();
						  }
					  }
					  subKey.Close();
				  }
			  }
			  return "";
			  
		  }
			
		  /// <summary>
		  /// Rewrites each ScriptMaps entry that mentions aspnet_isapi.dll so its second
		  /// comma-separated field becomes the DLL path for FrameworkVer, adds an .svc mapping when
		  /// none of the rewritten entries starts with ".svc", then commits. It throws when no DLL
		  /// path is found or no entry was rewritten, and in both cases nothing from this method is
		  /// committed.
		  /// </summary>
		  static   void  IIS6SetASPNetVersion(System.DirectoryServices.DirectoryEntry vDir, string FrameworkVer)
		  {
              ProgramLib.TraceLine("Setting ASP vesrsion to: " + FrameworkVer);

			  string pathname = GetASPNETPath(FrameworkVer);
			  if (pathname.Length == 0)
			  {                
				  throw new Exception("Cannot find path for ASP.Net version " + FrameworkVer);
			  }

			  bool aspNetMapChanged = false;
			  bool svcFound = false;

			  for (int i = 0; i < vDir.Properties["ScriptMaps"].Count; i++)
			  {
				  string scriptMap = vDir.Properties["ScriptMaps"][i].ToString();
				  if (scriptMap.ToLower().Contains("aspnet_isapi.dll"))
				  {
					  //pos1 = ',', start after this...
					  int pos1 = scriptMap.IndexOf(",");
					  if (pos1 >= 0)
					  {
						  pos1++;
						  //pos2 = ',', stop before this...
						  int pos2 = scriptMap.IndexOf(",", pos1 + 1);
						  if (pos2 >= 0)
						  {
							  string strFileName = scriptMap.Substring(pos1, pos2 - pos1);
							  // Replace swaps every occurrence of the old file name in the entry,
							  // not only the second field.
							  scriptMap = scriptMap.Replace(strFileName, pathname);
							  // Only entries already mapped to aspnet_isapi.dll are checked, so a
							  // .svc entry mapped to another handler does not stop a new .svc
							  // entry from being added.
							  if(scriptMap.StartsWith(".svc", StringComparison.OrdinalIgnoreCase))
							  {
								  svcFound = true;
							  }
							  vDir.Properties["ScriptMaps"][i] = scriptMap;

							  aspNetMapChanged = true;
						  }
					  }
				  }
			  }

			  if (!svcFound)
			  {
				  // The added entry uses the same comma layout: extension, DLL path, then "1" and
				  // the verbs GET, HEAD, POST and DEBUG.
				  vDir.Properties["ScriptMaps"].Add(".svc," + pathname + ",1,GET,HEAD,POST,DEBUG");	
			  }

			  if (!aspNetMapChanged)
			  {
				  throw new Exception("Changing IIS6 ASP.Net version failed.");
			  }
				
			  vDir.CommitChanges();
			  ProgramLib.TraceLine("Done.");
		  }
    }
}
