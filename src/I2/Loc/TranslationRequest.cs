/*
 * Holds a term's text and source language, its target language codes and the translated results.
 */
namespace I2.Loc
{
    public struct TranslationRequest
    {
        public string     Term;
        public string     Text;
        public string    LanguageCode;
        public string[] TargetLanguagesCode;

        public string[]        Results;
    }
}
