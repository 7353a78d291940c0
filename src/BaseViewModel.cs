/*
 * Localized-text base for screen models. A subclass sets _service and Keys, then calls FillStrings
 * before Loc is used.
 */
using System;
using System.Collections.Generic;

namespace Chronos {
    public class BaseViewModel {
        public IGeneralService _service;

        public string Keys { get; set; }

        Dictionary<string, string> ContentString { get; set; }

        public void FillStrings() {
            ContentString = _service.GetContentStrings(Keys);
        }

        /// <summary>
        /// Returns the key itself when it is missing or the strings were never loaded, because both
        /// lookups throw inside the try.
        /// </summary>
        public string Loc(string key) {
            try {
                return ContentString[key];
            } catch (Exception) {
                return key;
            }
        }
    }
}
