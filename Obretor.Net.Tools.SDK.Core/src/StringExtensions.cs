/*
 * Extends String with null-tolerant defaults, comparisons, containment tests, replacements,
 * trimming by substring, hashing, byte conversion, fixed-length splitting and format checks for
 * dates and numbers. Many methods build on each other: GetDefaultIfEmpty and the validators use
 * IsEmpty, ReplaceAll calls Replace once per pattern, TrimStart and TrimEnd call ReplaceStart and
 * ReplaceEnd in a loop, and Trim chains those two. The bool-flag overloads of IsEqual and Contains
 * map the flag to a current-culture StringComparison before delegating. The class holds no state.
 * Null handling differs per method: some return a default or false, while others such as
 * AllIndexesOf, Replace and ReplaceStart read members of the string directly.
 */
namespace System {
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Globalization;
    using System.Text.RegularExpressions;

    public static class StringExtensions {
        /// <summary>
        /// Returns true as soon as one entry of values compares equal to v under String.Compare
        /// with the current culture, honoring IgnoreCase; a null entry never matches a non-null v.
        /// </summary>
        public static bool EqualOfAny(this String v, bool IgnoreCase, params System.String[] values) {
            bool retVal = false;
            // A null or empty v yields false before any comparison, so "".EqualOfAny(false, "") is
            // false.
            if (((String.IsNullOrEmpty(v)) 
                        || ((values == null) 
                        || (values.Length == 0)))) {
                return false;
            }
            foreach (System.String value in values) {
                if ((String.Compare(v, value, IgnoreCase) == 0)) {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Maps null to String.Empty and returns any other string, including whitespace, unchanged.
        /// </summary>
        public static String GetNotNull(this String v) {
            if ((v != null)) {
                return v;
            }
            return String.Empty;
        }

        public static String GetNotNull(this String v, String Default) {
            if ((v != null)) {
                return v;
            }
            return Default;
        }

        /// <summary>
        /// Unlike GetNotNull, this falls back when v is null, empty or whitespace only, because
        /// IsEmpty treats all three alike; "  ".GetDefaultIfEmpty("x") returns "x".
        /// </summary>
        public static System.String GetDefaultIfEmpty(this System.String v, System.String Default) {
            if ((IsEmpty(v) == false)) {
                return v;
            }
            return Default;
        }

        /// <summary>
        /// Restituisce un array di indici in cui v contiene value.
        /// Es. "caBBa".AllIndexesOf('a', false) --> {1, 4}
        /// </summary>
        public static int[] AllIndexesOf(this String v, char value, bool ignoreCase) {
            List<int> retVal = new List<int>();            
            // Each character is compared as a one-character string with String.Compare, so
            // ignoreCase follows current-culture case rules; an empty v yields an empty array.
            for (int i = 0; (i <= (v.Length - 1)); i++) {
                char[] chars = v.ToCharArray();
                if ((String.Compare(chars[i].ToString(), value.ToString(), ignoreCase) == 0)) {
                    retVal.Add(i);
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Rimpiazza tutte le occorrenze di oldValue con newValue
        /// </summary>
        public static String Replace(this String v, String oldValue, String newValue, bool ignoreCase) {
            // cursorPosition marks where the unscanned rest of v starts; every pass copies v from
            // there up to the next match, then the replacement, and moves the cursor past the
            // matched text.
            int cursorPosition = 0;
            int resultStringLength = v.Length;
            int searchStringLength = v.Length;
            int oldValueLength = oldValue.Length;
            System.Text.StringBuilder resultStringBuilder = new System.Text.StringBuilder(resultStringLength);
            CompareInfo myComparer;
            CompareOptions myComparerOptions;
            if (ignoreCase) {
                // Case-insensitive search uses the invariant culture and also ignores kana type
                // and character width, so full-width and half-width forms of a letter match.
                myComparer = CultureInfo.InvariantCulture.CompareInfo;
                myComparerOptions = ((CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType) 
                            | CompareOptions.IgnoreWidth);
            }
            else {
                // Case-sensitive search is ordinal, so the culture of this CompareInfo does not
                // affect matching.
                myComparer = CultureInfo.CurrentCulture.CompareInfo;
                myComparerOptions = CompareOptions.Ordinal;
            }
            do {
                int replacedCount = 0;
                // replacedCount is reset to 0 on every pass, so this branch is taken only when v
                // is empty, and then the empty remainder is appended.
                if ((replacedCount == resultStringLength)) {
                    resultStringBuilder.Append(v.Substring(cursorPosition));
                    break;
                }
                // Trace "aXbxc".Replace("x", "-", true): matches at 1 and 3 append "a-" and "b-",
                // the cursor reaches 4, the next search returns -1 and "c" is appended, giving
                // "a-b-c".
                int matchPosition = myComparer.IndexOf(v, oldValue, cursorPosition, myComparerOptions);
                if ((matchPosition < 0)) {
                    resultStringBuilder.Append(v.Substring(cursorPosition));
                    break;
                }
                resultStringBuilder.Append(v.Substring(cursorPosition, (matchPosition - cursorPosition)));
                resultStringBuilder.Append(newValue);
                replacedCount = (replacedCount + 1);
                // When a match ends exactly at the end of v the loop condition stops the loop, and
                // nothing remains to append.
                cursorPosition = (matchPosition + oldValueLength);
            }
            while ((cursorPosition < searchStringLength));
            return resultStringBuilder.ToString();
        }

        /// <summary>
        /// Se la stringa inizia con oldValue, lo sostituisce con newValue
        /// </summary>
        public static String ReplaceStart(this String v, String oldValue, String newValue, StringComparison comparisonType) {
            if ((v.StartsWith(oldValue, comparisonType) == false)) {
                return v;
            }
            // Only one leading occurrence is replaced: "abab".ReplaceStart("ab", "X",
            // StringComparison.Ordinal) gives "Xab".
            return newValue + v.Substring(oldValue.Length, (v.Length - oldValue.Length));
        }

        /// <summary>
        /// Se la stringa termina con oldValue, lo sostituisce con newValue
        /// </summary>
        public static String ReplaceEnd(this String v, String oldValue, String newValue, StringComparison comparisonType) {
            if ((v.EndsWith(oldValue, comparisonType) == false)) {
                return v;
            }
            // Mirrors ReplaceStart at the other end: "abab".ReplaceEnd("ab", "X",
            // StringComparison.Ordinal) gives "abX".
            return v.Substring(0, (v.Length - oldValue.Length)) + newValue;
        }

        /// <summary>
        /// Rimpiazza tutte le occorrenze di values con newValue
        /// </summary>
        public static String ReplaceAll(this String v, String[] oldValues, String newValue, bool ignoreCase) {
            // A null v or a null oldValues returns v as is; null or empty entries in oldValues are
            // skipped.
            if ((v == null)) {
                return v;
            }
            if ((oldValues == null)) {
                return v;
            }
            String retVal = v;
            foreach (String item in oldValues) {
                if (((item != null) 
                            && (item.Length != 0))) {
                    // Patterns apply in array order to the result of the previous one, so a later
                    // pattern can match text inserted by newValue for an earlier one.
                    retVal = Replace(retVal, item, newValue, ignoreCase);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Restituisce l'hashcode di tipo md5 della stringa corrente
        /// </summary>
        public static String GetMD5HashCode(this String v) {
            // ASCII encoding maps each non-ASCII character to '?' before hashing, so strings that
            // differ only in such characters hash alike.
            byte[] bs = System.Text.Encoding.ASCII.GetBytes(v);
            using (MD5CryptoServiceProvider x = new MD5CryptoServiceProvider())
                bs = x.ComputeHash(bs);
            String s = "";
            foreach (byte b in bs) {
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving a
                // 32-character string.
                s = (s + b.ToString("x2").ToLower());
            }
            return s;
        }

        /// <summary>
        /// Restituisce un array di byte rappresentativo della stringa corrente
        /// </summary>
        public static byte[] ConvertToBytes(this String v) {
            // UTF-8 encodes each ASCII character as one byte and, for example, 'è' as two.
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return ConvertToBytes(v, encoding);
        }

        /// <summary>
        /// Restituisce un array di byte rappresentativo della stringa corrente
        /// </summary>
        public static byte[] ConvertToBytes(this String v, System.Text.Encoding encoding) {
            return encoding.GetBytes(v);
        }

        /// <summary>
        /// Reverse string
        /// </summary>
        public static String Reverse(this String v) {
            if (String.IsNullOrEmpty(v)) {
                return v;
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Walks v from the last char to the first, reversing UTF-16 code units one by one.
            for (int i = (v.Length - 1); (i >= 0); i = (i - 1)) {
                builder.Append(v[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Restituisce un array che contiene le parti della stringa 
        /// divise in parti composte di charCount caratteri
        /// <remarks>Utile ad esempio per suddividere un titolo in righe</remarks>
        /// </summary>
        public static String[] SplitOnFixedLengthSubStrings(this String v, int charsCount) {
            List<String> retVal = new List<String>();
            if (((String.IsNullOrEmpty(v) == true) 
                        || (charsCount <= 0))) {
                return retVal.ToArray();
            }
            // count is the number of chunks, rounded up: "abcdefg" with charsCount 3 gives 7/3 =
            // 2.33, raised to 3.
            double count = ((double)v.Length / charsCount);
            if ((count > Math.Truncate(count))) {
                count = (Math.Truncate(count) + 1);
            }
            // Adds only full-length chunks: for "abcdefg" it adds "abc" at 0 and "def" at 3, skips
            // 6 because 9 exceeds 7, and stops at 9.
            for (int i = 0; (i <= v.Length); i = (i + charsCount)) {
                if (((i + charsCount) <= v.Length)) {
                    retVal.Add(v.Substring(i, charsCount));
                }
            }
            // If fewer chunks were taken than count, the leftover tail is added, here "g", giving
            // {"abc", "def", "g"}; when the length divides evenly nothing is added.
            if ((retVal.Count < count)) {
                retVal.Add(v.Substring((retVal.Count * charsCount), (v.Length 
                                - (retVal.Count * charsCount))));
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Remove all leading occurrences of a string from the current string.
        /// </summary>
        public static String TrimStart(this String v, String trimString, StringComparison comparisonType) {
            // An empty trimString always matches and removes nothing, so there is nothing to trim;
            // TrimEnd does the same.
            if (String.IsNullOrEmpty(v) || trimString == String.Empty) {
                return v;
            }
            String retVal = v;
            // Each pass strips one leading copy, so "xxab" with "x" becomes "xab" then "ab"; a
            // null trimString passes the guard and reaches StartsWith, which throws
            // ArgumentNullException.
            while (retVal.StartsWith(trimString, comparisonType)) {
                retVal = ReplaceStart(retVal, trimString, "", comparisonType);
            }
            return retVal;
        }

        /// <summary>
        /// Remove all trailing occurrences of a string from the current string.
        /// </summary>
        public static String TrimEnd(this String v, String trimString, StringComparison comparisonType) {
            if (String.IsNullOrEmpty(v) || trimString == String.Empty) {
                return v;
            }
            String retVal = v;
            while (retVal.EndsWith(trimString, comparisonType)) {
                retVal = ReplaceEnd(retVal, trimString, "", comparisonType);
            }
            return retVal;
        }

        /// <summary>
        /// Strips leading then trailing repeats of trimString: "--a--".Trim("-",
        /// StringComparison.Ordinal) gives "a".
        /// </summary>
        public static String Trim(this String v, String trimString, StringComparison comparisonType) {
            if (String.IsNullOrEmpty(v)) {
                return v;
            }
            return StringExtensions.TrimEnd(StringExtensions.TrimStart(v, trimString, comparisonType), trimString, comparisonType);
        }
        
        /// <summary>
        /// The flag selects a current-culture comparison, with or without case, before the
        /// null-aware overload below does the work.
        /// </summary>
        public static bool IsEqual(this String v, String value, bool ignoreCase) {
            System.StringComparison comparisonType = StringComparison.CurrentCulture;
            if (ignoreCase) {
                comparisonType = StringComparison.CurrentCultureIgnoreCase;
            }
            return StringExtensions.IsEqual(v, value, comparisonType);
        }

        /// <summary>
        /// Restituisce true se le stringhe sono uguali
        /// </summary>
        /// <remarks>
        /// Il Compare è "case sensitive"
        /// </remarks>
        public static bool IsEqual(this String v, String value) {
            return StringExtensions.IsEqual(v, value, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Restituisce true se le stringhe sono uguali
        /// </summary>
        public static bool IsEqual(this String v, String value, StringComparison comparisonType) {
            // Two nulls count as equal and a null against a non-null as different, so
            // String.Compare only ever sees two non-null strings.
            if (((v == null) && (value == null))) {
                return true;
            }
            if (((v == null) 
                        && (value != null))) {
                return false;
            }
            if (((v != null) 
                        && (value == null))) {
                return false;
            }
            int r = String.Compare(v, value, comparisonType);
            if ((r != 0)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops at the first entry v contains; a null or empty entry, or a null or empty v, never
        /// matches because Contains returns false for them.
        /// </summary>
        public static bool ContainsAny(this String v, String[] values, bool ignoreCase) {
            if ((values == null) 
                        || (values.Length == 0)) {
                return false;
            }
            bool retVal = false;
            foreach (System.String item in values) {
                retVal = StringExtensions.Contains(v, item, (ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture));
                if (retVal) {
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same as the overload above, with the comparison chosen by the caller.
        /// </summary>
        public static bool ContainsAny(this String v, String[] values, StringComparison comparisonType) {
            if ((values == null) 
                        || (values.Length == 0)) {
                return false;
            }
            bool retVal = false;
            foreach (System.String item in values) {
                retVal = StringExtensions.Contains(v, item, comparisonType);
                if (retVal) {
                    break;
                }
            }
            return retVal;
        }

        public static bool Contains(this String v, String value, bool ignoreCase) {
            System.StringComparison comparisonType = StringComparison.CurrentCulture;
            if (ignoreCase) {
                comparisonType = StringComparison.CurrentCultureIgnoreCase;
            }
            return StringExtensions.Contains(v, value, comparisonType);
        }

        public static bool Contains(this String v, String value, StringComparison comparisonType) {
            // Unlike String.IndexOf, which finds an empty value at position 0, an empty or null
            // value here gives false, as does a null or empty v.
            if (((String.IsNullOrEmpty(v) == true) 
                        || (String.IsNullOrEmpty(value) == true))) {
                return false;
            }
            int indexOfResult = v.IndexOf(value, comparisonType);
            if ((indexOfResult < 0)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Restituisce la lunghezza della stringa. Se la stringa è null restituisce -1
        /// </summary>
        public static int GetLength(this String v) {
            // -1 lets callers tell null apart from an empty string, whose length is 0.
            if ((v != null)) {
                return v.Length;
            }
            return -1;
        }

        /// <summary>
        /// Restituisce true se la stringa è null o contiene solo spazi
        /// </summary>
        public static bool IsEmpty(this System.String value) {
            if ((value == null)) {
                return true;
            }
            // An empty string skips the loop and counts as empty; the first non-whitespace char
            // returns false.
            for (int i = 0; (i < value.Length); i++) {
                if ((Char.IsWhiteSpace(value[i]) == false)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Restituisce true se la stringa è null, vuota o contiene solo spazi
        /// </summary>
        public static bool IsNullOrWhitespaces(this String value) {
            // Gives the same result as IsEmpty for every input, through the framework call.
            return String.IsNullOrWhiteSpace(value);
        }

        public static bool IsDate(this String source, String format) {
            // A null or blank source returns false before format is checked, so an empty format
            // throws ArgumentException only for a non-blank source.
            if (((source == null) || (source.Trim() == String.Empty))) {
                return false;
            }
            if (IsEmpty(format)) {
                throw new ArgumentException("Il formato data non può essere vuoto");
            }
            bool retVal;
            try {
                DateTime retDate;
                // The whole source must match format exactly, in the current culture;
                // DateTimeStyles.AssumeLocal treats a value without a zone as local time.
                retVal = DateTime.TryParseExact(source, format, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out retDate);
            }
            catch {
                retVal = false;
            }
            return retVal;
        }

        public static DateTime GetDate(this String source, String format) {
            if (((source == null) || (source.Trim() == String.Empty))) {
                return DateTime.MinValue;
            }
            if (IsEmpty(format)) {
                throw new ArgumentException("Il formato data non può essere vuoto");
            }
            DateTime retVal;
            try {
                DateTime retDate;
                // The parse result is not checked: on failure TryParseExact sets retDate to
                // DateTime.MinValue, so an unparsable string and a blank one both return MinValue.
                DateTime.TryParseExact(source, format, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out retDate);
                retVal = retDate;
            }
            catch {
                retVal = DateTime.MinValue;
            }
            return retVal;
        }

        public static bool IsNumeric(this String source) {
            if (IsEmpty(source)) {
                return false;
            }
            String cleanSource = source.Trim();
            // dotFound is true while the single allowed decimal separator, '.' or ',', is still
            // unused; the first one clears it and any later one returns false.
            bool dotFound = true;
            // One leading '-' and then one leading '+' are removed only when something follows, so
            // a lone "-" stays and fails the digit loop.
            if (((cleanSource.Length > 1) 
                        && (cleanSource[0] == '-'))) {
                cleanSource = cleanSource.Substring(1);
            }
            if (((cleanSource.Length > 1) 
                        && (cleanSource[0] == '+'))) {
                cleanSource = cleanSource.Substring(1);
            }
            // Trace "-12,5": the sign is removed, "12,5" has digits and one comma, and 4 > 1
            // returns true; "1.2.3" fails at the second dot.
            foreach (char c in cleanSource.ToCharArray()) {
                if ((Char.IsDigit(c) == false)) {
                    if (((c == '.') 
                                || (c == ','))) {
                        // Forse un float
                        if ((dotFound == true)) {
                            dotFound = false;
                            continue;
                        }
                        return false;
                    }
                    return false;
                }
            }
            // Beside the single separator there must be at least one digit, so "." and "-," fail.
            return cleanSource.Length > (dotFound ? 0 : 1);
        }

        /// <summary>
        /// Restituisce true se la stringa contiene solo caratteri numerici
        /// </summary>
        public static bool IsInteger(this String source) {
            if (IsEmpty(source)) {
                return false;
            }
            source = source.Trim();
            // badchar rejects any char other than digits and '-'; valore_int then allows '-' only
            // as the first char followed by at least one digit, so "-12" passes while "1-2" and
            // "-" fail.
            Regex badchar = new Regex("[^0-9-]");
            Regex valore_int = new Regex("^-[0-9]+$|^[0-9]+$");
            if ((badchar.IsMatch(source) == false)) {
                return valore_int.IsMatch(source);
            }
            return false;
        }

        /// <summary>
        /// Restituisce vero se la stringa contiene solo caratteri alpha
        /// </summary>
        public static bool IsAlpha(this String source) {
            if (IsEmpty(source)) {
                return false;
            }
            source = source.Trim();
            // Only ASCII letters pass: after trimming, an inner space, a digit or an accented
            // letter such as 'è' makes the result false.
            Regex badchar = new Regex("[^a-zA-Z]");
            return (badchar.IsMatch(source) == false);
        }
    }
}
