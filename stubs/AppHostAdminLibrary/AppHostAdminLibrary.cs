// Stand-in for AppHostAdminLibrary, the interop assembly of IIS 7+'s configuration COM API
// (nativerd.dll): declarations of the interfaces IISmanager calls, nothing more. Mono has no COM
// activation, so nothing here is ever instantiated: Marshal.GetTypeFromCLSID throws and the IIS
// actions end the way IISmanager handles an IIS it cannot reach.
namespace AppHostAdminLibrary
{
	public interface IAppHostWritableAdminManager
	{
		string CommitPath { get; set; }
		IAppHostElement GetAdminSection(string bstrSectionName, string bstrPath);
		void CommitChanges();
	}

	public interface AppHostWritableAdminManager : IAppHostWritableAdminManager
	{
	}

	public interface IAppHostElement
	{
		IAppHostElementCollection Collection { get; }
		IAppHostPropertyCollection Properties { get; }
		IAppHostChildElementCollection ChildElements { get; }
		IAppHostProperty GetPropertyByName(string bstrSubName);
	}

	public interface IAppHostElementCollection
	{
		uint Count { get; }
		IAppHostElement this[object cIndex] { get; }
		IAppHostElement CreateNewElement(string bstrElementName);
		void AddElement(IAppHostElement pElement, int cPosition);
		void DeleteElement(object cIndex);
	}

	public interface IAppHostPropertyCollection
	{
		IAppHostProperty this[object cIndex] { get; }
	}

	public interface IAppHostChildElementCollection
	{
		IAppHostElement this[object cIndex] { get; }
	}

	public interface IAppHostProperty
	{
		object Value { get; set; }
		string StringValue { get; }
	}
}
