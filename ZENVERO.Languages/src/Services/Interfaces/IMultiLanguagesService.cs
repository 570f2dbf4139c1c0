using ZENVERO.Languages.Exceptions;
using ZENVERO.Languages.Models.Enums;
using System;

namespace ZENVERO.Languages.Services.Interfaces
{
    /// <summary>
    /// Interface for a multi-language service.
    /// </summary>
    public interface IMultiLanguagesService
    {
        #region Methods

        /// <summary>
        /// Gets the keyword for the specified language and key.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="key">The key.</param>
        /// <returns>The keyword for the specified language and key.</returns>
        string GetKeyword(string language, string key);

        /// <summary>
        /// Gets the keyword for the specified language and key.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="key">The key.</param>
        /// <returns>The keyword for the specified language and key.</returns>
        string GetKeyword(Language language, string key);

        /// <summary>
        /// Gets the string corresponding to the provided resource key.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>The string value associated with the provided resource key.</returns>
        string GetString(string key);

        /// <summary>
        /// Occurs when a resource key is not found.
        /// </summary>
        event EventHandler<ResourceKeyNotFoundException> ResourceKeyNotFound;

        /// <summary>
        /// Sets the language.
        /// </summary>
        /// <param name="language">The language.</param>
        void SetLanguage(string language);

        /// <summary>
        /// Sets the language.
        /// </summary>
        /// <param name="language">The language.</param>
        void SetLanguage(Language language);

        /// <summary>
        /// Gets the active language
        /// </summary>
        Language GetActiveLanguage();

        /// <summary>
        /// Sets the active language
        /// </summary>
        void SetActiveLanguage(Language language);

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the current locale.
        /// </summary>
        string CurrentLocale { get; set; }

        /// <summary>
        /// Get the current API language.
        /// </summary>
        /// <returns>The current API language code.</returns>
        string GetApiLanguage();

        #endregion Properties
    }
}
