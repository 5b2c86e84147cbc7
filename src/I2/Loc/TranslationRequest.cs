/*
 * Bundles one translation job: term, source text and language, target language codes, and result
 * slots.
 */
using UnityEngine;


namespace I2.Loc
{
    public struct TranslationRequest
    {
        public string  Term;
        public string  Text;
        public string  LanguageCode;
        /// <summary>
        /// Target codes and Results are separate arrays that the struct does not tie together.
        /// </summary>
        public string[] TargetLanguagesCode;
        public string[] Results;
    }
}
