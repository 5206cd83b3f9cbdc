using ObleRix;
using System;
using Soldevio;
using Sdl.LanguagePlatform.TranslationMemoryApi;

namespace ObleRix
{
    /// <summary>
    /// Connects the plug-in to the translator: it lists directions and templates by index and keeps
    /// the active direction and topic.
    /// </summary>
    public interface ISoldevioConnector
    {
        /// <summary>
        /// Инициализация и подключение к транслятору
        /// </summary>
        /// <param name="clientName">Имя приложения-клиента</param>
        /// <param name="title">Имя диалога выбора направления и темы</param>
        /// <returns>Флаг успеха операции</returns>
        bool Connect(string clientName, string title);

        /// <summary>
        /// Перевод текста
        /// </summary>
        /// <param name="text">Текст</param>
        /// <returns>Перевод текста</returns>
        string TranslateText(string text, int dirId, string template);

        /// <summary>
        /// Имя направления перевода по индексу
        /// </summary>
        /// <param name="index">индекс направлениея перевода</param>
        /// <returns>Имя направления перевода</returns>
        string GetDirName(int index);

        /// <summary>
        /// Id направления перевода по индексу
        /// </summary>
        /// <param name="index">индекс направлениея перевода</param>
        /// <returns>Id направления перевода</returns>
        int GetDirID(short index);

        /// <summary>
        /// Имя шаблона перевода по индексу
        /// </summary>
        /// <param name="index">индекс шаблона перевода</param>
        /// <returns>Имя шаблона перевода</returns>
        string GetTmplName(short index);

        /// <summary>
        /// GUID шаблона перевода по индексу
        /// </summary>
        /// <param name="index">индекс шаблона перевода</param>
        /// <returns>GUID шаблона перевода</returns>
        string GetTmplGuid(short index);

        /// <summary>
        /// Вызов диалога выбора темы для направления 
        /// перевода
        /// </summary>
        void DlgEditTopic();

        /// <summary>
        /// Вызов диалога выбора темы для набора направлений 
        /// перевода
        /// </summary>
        /// <param name="directions">набор id направлений</param>
        void DlgEditTopicForDirections(int[] directions);

        /// <summary>
        /// Устанавливает идентификатор темы
        /// </summary>
        /// <param name="dirID">Id направления перевода</param>
        /// <param name="profileId">Идентификатор темы</param>
        void SetProfileId4Dir(int dirID, string profileId);

        /// <summary>
        /// Returns the topic identifier stored for the direction, as set through SetProfileId4Dir.
        /// </summary>
        string GetProfileId4Dir(int dirID);

        /// <summary>
        /// Looks up the display name of a topic within the given direction.
        /// </summary>
        string ProfileId2Name(int dirID, string profileId);


        /// <summary>
        /// Готовность конектора к работе
        /// </summary>
        bool IsInit { get; }

        /// <summary>
        /// Количество направлений перевода
        /// </summary>
        int DirsCount { get; }

        /// <summary>
        /// Количество шаблонов перевода
        /// </summary>
        int TmplsCount { get; }

        /// <summary>
        /// Id текущего направления перевода
        /// </summary>
        int ActiveDirId { get; set; }

        /// <summary>
        /// The display name of the direction that ActiveDirId currently points to.
        /// </summary>
        string ActiveDirName { get; }

        /// <summary>
        /// Guid текущего шаблона 
        /// </summary>
        string ActiveTplId { get; set; }

        /// <summary>
        /// Builds and holds the translation provider URI that stores the connector's settings.
        /// </summary>
        TranslationProviderUriBuilder UriBuilder { get; set; }
    }
}
