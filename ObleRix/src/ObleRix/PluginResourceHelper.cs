/*
 * Gives the plugin's name, description and tooltip, each read from a PluginResources entry; the
 * provider, its factory and its UI take their shown names from here.
 */
namespace ObleRix
{
	internal static class PluginResourceHelper
	{
        public static string PluginViewName
        {
            get
            {
                return PluginResources.PluginViewNamePPN;
            }
        }

        public static string PluginDescription
        {
            get
            {
                return PluginResources.PluginDescriptionPPN;
            }
        }

        public static string PluginToolTip
        {
            get
            {
                return PluginResources.PluginToolTipPPN;
            }
        }
    }
}
