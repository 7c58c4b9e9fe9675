namespace SollaVik.Localisation
{
    public class LocalisationMessages
    {
        /// <summary>
        /// Carries no data. Listeners re-read LocalisationManager.currentLang.
        /// </summary>
        public class NLocalisationChange : iMessage { } // Dispatched when the user changes the language
    }
}
