using System;

namespace LanvaVan.Renteria.Apk
{
    /// <summary>
    /// The AppLoaderVersionException denotes an unexpected AppLoader; checked by the ExternalApplicationManager (APK) when
    /// an EmbeddedApplication is initialized.
    /// </summary>
    [Serializable]
    public class AppLoaderVersionException : Exception
    {
        /// <summary>
        /// Called by the constructor of the ExternalApplicationManager when a wrong version of AppLoader is detected.
        /// </summary>
        /// <param name="message">The message to be inserted in the Message property of the exceptions.</param>
        public AppLoaderVersionException(string message)
            : base(message)
        {
        }
    }
}
