using System;

namespace ObleRix.Connectors
{
	/// <summary>
	/// The one connector of the process, created and connected on first use.
	/// </summary>
	public static class ConnectorSingleton
	{
		private static readonly Lazy<ISoldevioConnector> _instance = new Lazy<ISoldevioConnector>(() =>
		{
			var connector = new SoldevioConnector();
			connector.Connect(PluginResourceHelper.PluginViewName, PluginResourceHelper.PluginViewName);
			return connector;
		});

		public static ISoldevioConnector Instance
		{
			get { return _instance.Value; }
		}
	}
}
