/*
 * Declares the connection to the translation product: direction and template lookups by index,
 * topic dialogs, per-direction profile ids, and the active direction and template;
 * ConnectorSingleton creates one implementation per process and connects it on first use.
 */
using System;
using System.Windows.Forms;
using Sdl.LanguagePlatform.Core;
using Sdl.LanguagePlatform.TranslationMemory;
using Sdl.LanguagePlatform.TranslationMemoryApi;

namespace ObleRix
{
    /// <summary>
    /// Connection to the translation product: directions and templates by index, the active
    /// direction and template, and per-direction profile ids.
    /// </summary>
    public interface ISoldevioConnector {
        /// <summary>
        /// ConnectorSingleton calls this once, before handing out the instance, and passes the
        /// plug-in view name as both the client name and the title.
        /// </summary>
        bool		Connect							( string clientName , string title);
        string		TranslateText					( string text, Int32 dirId , string template);
        string		GetDirName						(Int32 index);
        Int32		GetDirID							(Int16 index);
        string		GetTmplName						(Int16 index);
        string		GetTmplGuid						(Int16 index);
        void		DlgEditTopic					();
        void		DlgEditTopicForDirections		( Int32[] directions );
        void		SetProfileId4Dir( Int32 dirID, String profileId );
        String		GetProfileId4Dir( Int32 dirID);
        String		ProfileId2Name( Int32 dirID, String profileId );
        Boolean		IsInit							{ get; }
        Int32		DirsCount						{ get; }
        Int32		TmplsCount						{ get; }
        Int32		ActiveDirId						{ get; set; }
        String		ActiveDirName					{ get; }
        String		ActiveTplId						{ get; set; }
        TranslationProviderUriBuilder UriBuilder    { get; set; }
    }

}
