using System;
using System.Text;
using System.Globalization;

namespace Obretor.Net.Tools.SDK.Core.Financials {

    /// <summary>
    /// Provides the utilities for Italian IBAN calculation and validation
    /// </summary>
    public class ItalianIbanUtils {

        /// <summary>
        /// Total IBAN code length
        /// </summary>
        private const int L_IBAN = 27;

        /// <summary>
        /// BBAN length
        /// </summary>
        private const int L_BBAN = 23;

        /// <summary>
        /// Bank Internal Number
        /// </summary>
        private const int L_CIN = 1;

        /// <summary>
        /// Account Number
        /// </summary>
        private const int L_CONTO = 12;

        /// <summary>
        /// ABI Code length
        /// </summary>
        private const int L_ABI = 5;

        /// <summary>
        /// CAB Code length
        /// </summary>
        private const int L_CAB = 5;

        /// <summary>
        /// Country Code
        /// </summary>
        private const int L_COUNTRY_CODE = 2;

        /// <summary>
        /// Internal validation IBAN code
        /// </summary>
        private const int L_IBAN_CIN = 2;

        /// <summary>
        /// Validate an Italian IBAN
        /// </summary>
        /// <param name="iban">IBAN value</param>
        public static IbanValidationReturnCodes ValidateItalianIBAN(string iban) {
            // Discarded; only the return code is used.
            string controlCode = null;

            return ValidateItalianIBAN(iban, ref controlCode);
        }

        /// <summary>
        /// Validate an Italian IBAN
        /// </summary>
        /// <param name="value">IBAN value</param>
        /// <param name="controlCode">Check code</param>
        public static IbanValidationReturnCodes ValidateItalianIBAN(string value, ref string controlCode) {

            // Gets the country list of the IBAN admitted
            string[] countryList = { "IT", "SM" };

            //  Valore dell'IBAN normalizzato MAIUSCOLO
            string ibanValue = value.Trim().ToUpper();
            // A null value throws at Trim before any code is returned. A blank one reports
            // InvalidLength.
            if (ibanValue == String.Empty) {
                return IbanValidationReturnCodes.InvalidLength;
            }

            // Length is measured after trimming, and inner spaces are kept. A grouped form such as
            // "IT60 X054 ..." fails here.
            if (ibanValue.Length != L_IBAN) {
                return IbanValidationReturnCodes.InvalidLength;
            }

            // Getting country code
            string countryCode = ibanValue.Substring(0, L_COUNTRY_CODE);

            // Both country characters must be letters before the list lookup.
            foreach (var item in countryCode.ToCharArray()) {
                // Checking only the occurence of alphabetic characters
                if (!Char.IsLetter(item)) {
                    return IbanValidationReturnCodes.InvalidCountryCode;
                }
            }

            // Only IT and SM are accepted, compared ignoring case.
            if (countryList != null && countryList.Length > 0) {

                bool countryCodeFound = false;

                foreach (string pc in countryList) {
                    if (String.Compare(pc, countryCode, true) == 0) {
                        countryCodeFound = true;
                        break;
                    }
                }

                if (!countryCodeFound) {
                    return IbanValidationReturnCodes.InvalidCountryCode;
                }
            }

            try {

                // Rotated and converted to a digit string. Invalid characters throw and end as
                // UnknownError.
                string iban = GetIbanControlCode(ibanValue);

                // The number is too long for an int, so it is reduced in chunks. Each step
                // replaces the first six digits with their remainder. For "123456789", 123456 % 97
                // = 72 gives "72789", and 72789 % 97 = 39.
                while (iban.Length > 6) {
                    int chunkRemainder = int.Parse(iban.Substring(0, 6)) % 97;
                    iban = chunkRemainder.ToString() + iban.Substring(6);
                }

                int remainder = int.Parse(iban) % 97;

                // Per the standard mod-97 check, a correct IBAN leaves remainder 1.
                if (remainder != 1) {
                    return IbanValidationReturnCodes.InvalidControlCodeCheck;
                }

                return IbanValidationReturnCodes.IbanIsValid;
            } catch {
                // Any exception becomes UnknownError.
                return IbanValidationReturnCodes.UnknownError;
            }
        }

        /// <summary>
        /// Validate an Italian BBAN
        /// </summary>
        /// <param name="bban">BBAN value</param>
        public static BbanValidationReturnCodes ValidateItalianBBAN(string bban) {
            string controlCode = null;

            return ValidateItalianBBAN(bban, ref controlCode);
        }

        /// <summary>
        /// Validate an Italian BBAN
        /// </summary>
        /// <param name="value">BBAN value</param>
        /// <param name="controlCode">Check code</param>
        public static BbanValidationReturnCodes ValidateItalianBBAN(string value, ref string controlCode) {

            // Gets the BBAN normalized value MAIUSCOLO
            string bbanValue = value.Trim().ToUpper();
            if (bbanValue == String.Empty) {
                return BbanValidationReturnCodes.InvalidLength;
            }

            // Only the trimmed length is checked, with no country test.
            if (bbanValue.Length != L_BBAN) {
                return BbanValidationReturnCodes.InvalidLength;
            }

            try {

                // The CIN (first character) must equal the one computed from ABI, CAB and account.
                string cin = CalculateCin(bbanValue.Substring(L_CIN, L_ABI), bbanValue.Substring(L_CIN + L_ABI, L_CAB), bbanValue.Substring(L_CIN + L_ABI + L_CAB));

                if (bbanValue.Substring(0, L_CIN) != cin) {
                    return BbanValidationReturnCodes.InvalidControlCodeCheck;
                }

                return BbanValidationReturnCodes.BbanIsValid;
            } catch {
                return BbanValidationReturnCodes.UnknownError;
            }
        }

        /// <summary>
        /// Get the control code of the specified IBAN
        /// </summary>
        /// <param name="codiceIBAN">IBAN to check</param>
        public static string GetIbanControlCode(string codiceIBAN) {

            StringBuilder intValue = new StringBuilder();

            // The first four characters move to the end, e.g. "IT60X..." becomes "X...IT60". Input
            // shorter than four characters throws.
            string provIBANID = codiceIBAN.Substring(4) + codiceIBAN.Substring(0, 4);

            foreach (char ch in provIBANID) {

                // Digits map to themselves and A..Z map to 10..35, so "IT60" becomes "182960".
                // Lowercase characters are not found, and callers uppercase first.
                int charValue = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(ch);

                if (charValue == -1) throw new Exception("Caratteri non validi nella stringa");

                intValue.Append(charValue);
            }

            return intValue.ToString();
        }

        #region Math and Calculation

        /// <summary>
        /// Scompose in details an IBAN
        /// </summary>
        /// <param name="iban">IBAN to scompose</param>
        /// <param name="scomposedDetails">Output details scomposed from the input IBAN</param>
        public static IbanValidationReturnCodes ScomposeIBAN(string iban, ref BankAccountDetails scomposedDetails) {

            IbanValidationReturnCodes res = ValidateItalianIBAN(iban);

            // On failure, scomposedDetails is left unchanged.
            if (res != IbanValidationReturnCodes.IbanIsValid) return res;

            // Cut from the value as validated: trimmed and in upper case.
            iban = iban.Trim().ToUpper();

            // Italian layout: 2 country, 2 check digits, 1 CIN, 5 ABI, 5 CAB, and 12 account
            // characters.
            string cdnPaese = iban.Substring(0, 2);
            string cifVerifica = iban.Substring(2, 2);
            string cin = iban.Substring(4, 1);
            string abi = iban.Substring(5, 5);
            string cab = iban.Substring(10, 5);
            string ccBban = iban.Substring(15, iban.Length - 15);

            scomposedDetails = new BankAccountDetails(cdnPaese, cifVerifica, cin, abi, cab, ccBban);

            return res;
        }

        /// <summary>
        /// Scompose in details an BBAN
        /// </summary>
        /// <param name="bban">BBAN to scompose</param>
        /// <param name="scomposedDetails">Output details scomposed from the input BBAN</param>
        public static BbanValidationReturnCodes ScomposeBBAN(string bban, ref BankAccountDetails scomposedDetails) {

            BbanValidationReturnCodes res = ValidateItalianBBAN(bban);

            if (res != BbanValidationReturnCodes.BbanIsValid) return res;

            bban = bban.Trim().ToUpper();

            // BBAN layout: 1 CIN, 5 ABI, 5 CAB, and 12 account characters. Country and check
            // digits stay empty, so the IBAN property of the result equals its BBAN.
            string cin = bban.Substring(0, 1);
            string abi = bban.Substring(1, 5);
            string cab = bban.Substring(6, 5);
            string ccBban = bban.Substring(11, bban.Length - 11);

            scomposedDetails = new BankAccountDetails(string.Empty, string.Empty, cin, abi, cab, ccBban);

            return res;
        }

        /// <summary>
        /// Calculate the Italian IBAN Control Code from an IBAN
        /// </summary>
        /// <param name="iban">Complete IBAN</param>
        public static string CalculateIbanCin(string iban) {

            BankAccountDetails scomposedInfo = null;

            IbanValidationReturnCodes ibanCheck = ScomposeIBAN(iban, ref scomposedInfo);

            // Returns null for any IBAN that fails validation.
            if (ibanCheck != IbanValidationReturnCodes.IbanIsValid) return null;

            return CalculateIbanCin(scomposedInfo.CountryCode, scomposedInfo.BBAN);
        }

        /// <summary>
        /// Calculate the Italian IBAN Control Code from a CoutryCode and BBAN
        /// </summary>
        /// <param name="countryCode">Country Code</param>
        /// <param name="bban">BBAN</param>
        public static string CalculateIbanCin(string countryCode, string bban) {

            // Keeps only uppercase letters and digits from the BBAN. countryCode is used as given
            // and should already be uppercase.
            bban = normalizzaIBAN(bban);
            // "00" stands in for the check digits while they are computed.
            string provCIN = countryCode + "00" + bban;
            provCIN = provCIN.Substring(4) + provCIN.Substring(0, 4);
            string valoreCIN = alfaToNumber(provCIN);
            // Long division on the digit string, because it does not fit an int.
            string[] risultato = integerDivision(valoreCIN, "97");
            int resto = int.Parse(risultato[1]);
            // A remainder of 0..96 gives 98..2, e.g. remainder 96 gives "02".
            resto = 98 - resto;
            return resto.ToString("00");
        }

        /// <summary>
        /// Calculate the Italian CIN Control Code from an IBAN
        /// </summary>
        /// <param name="iban">Complete IBAN</param>
        public static string CalculateCinFromIban(string iban) {

            BankAccountDetails scomposedInfo = null;

            IbanValidationReturnCodes ibanCheck = ScomposeIBAN(iban, ref scomposedInfo);

            if (ibanCheck != IbanValidationReturnCodes.IbanIsValid) return null;

            return CalculateCin(scomposedInfo.Abi, scomposedInfo.Cab, scomposedInfo.AccountNumber);
        }

        /// <summary>
        /// Calculate the Italian CIN Control Code from a BBAN
        /// </summary>
        /// <param name="bban">Complete BBAN</param>
        public static string CalculateCin(string bban) {

            BankAccountDetails scomposedInfo = null;

            BbanValidationReturnCodes bbanCheck = ScomposeBBAN(bban, ref scomposedInfo);

            // Returns null when the BBAN fails validation.
            if (bbanCheck != BbanValidationReturnCodes.BbanIsValid) return null;

            return CalculateCin(scomposedInfo.Abi, scomposedInfo.Cab, scomposedInfo.AccountNumber);
        }

        /// <summary>
        /// Restituisce il carattere di controllo del CIN
        /// </summary>
        /// <param name="abi">Codice ABI </param>
        /// <param name="cab">Codice CAB </param>
        /// <param name="accountNumber">Numero di conto</param>
        public static string CalculateCin(string abi, string cab, string accountNumber) {
            // Index tables for the CIN sum. Indexes 0..28 cover the digits 0-9, or A..Z, '-', '.'
            // and ' '.
            int[] posPari =
				new int[]{0,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28};

            int[] posDisp =
				new int[]{1,0,5,7,9,13,15,17,19,21,2,4,18,20,11,3,6,8,12,14,16,10,22,25,24,23,27,28,26};

            // A wrong-length code is padded with zeros on the left or cut to its rightmost five
            // characters.
            if (abi.Length != L_ABI)
                abi = normalizzaDati(abi, L_ABI);

            if (cab.Length != L_CAB)
                cab = normalizzaDati(cab, L_CAB);

            // Removes spaces and pads or cuts the account number to exactly 12 characters.
            accountNumber = normalizzaContoCorrente(accountNumber);

            if (accountNumber.Length != L_CONTO)
                accountNumber = accountNumber.PadRight(L_CONTO);

            string cinValue = abi + cab + accountNumber;
            int sum = 0;

            char[] ch = cinValue.ToUpper().ToCharArray();

            // Covers all 22 characters: 5 ABI, 5 CAB and 12 account. Digit '0' and letter 'A'
            // share index 0.
            for (int i = 0; i < 22; i++) {
                int pos = "0123456789".IndexOf(ch[i]);

                if (pos < 0)
                    pos = "ABCDEFGHIJKLMNOPQRSTUVWXYZ-. ".IndexOf(ch[i]);
                // An unsupported character returns Environment.NewLine instead of a CIN letter.
                // Callers must check for it.
                if (pos < 0)
                    return Environment.NewLine;

                // Characters at even zero-based positions use posDisp, and odd positions use
                // posPari.
                if (i % 2 == 0)
                    sum += posDisp[pos];
                else
                    sum += posPari[pos];
            }

            // sum % 26 selects only A..Z. The last three entries of the string are never returned.
            return ("ABCDEFGHIJKLMNOPQRSTUVWXYZ-. ".Substring(sum % 26, 1));
        }

        #endregion

        #region Normalize Methods

        /// <summary>
        /// Normalizza il codice inserendo degli '0' davanti alla
        /// stringa fino a tanto da raggiungere la lunghezza richiesta.
        /// </summary>
        /// <param name="codice">Valore del codice da normalizzare</param>
        /// <param name="lunghezza">Lunghezza del codice</param>
        private static string normalizzaDati(string codice, int lunghezza) {
            // Examples: "123" with length 5 becomes "00000123", then Substring(3) gives "00123".
            // "1234567" keeps its rightmost five, "34567". An empty code gives "00000".
            codice = codice.Trim();
            int delta = codice.Length;
            if (delta < lunghezza) {
                codice = "".PadLeft(lunghezza, '0') + codice;
                delta += lunghezza;
            }
            delta -= lunghezza;
            if (delta < 0)
                delta = 0;
            codice = codice.Substring(delta);
            return codice;
        }

        /// <summary>
        /// Normalizza il conto corrente eliminando gli spazi intermedi
        /// e inserendino degli '0' prima della stringa
        /// </summary>
        /// <param name="contoCorrenteValue">Conto Corrente da normalizzare</param>
        private static string normalizzaContoCorrente(string contoCorrenteValue) {
            contoCorrenteValue = contoCorrenteValue.Trim();
            // Removes every space one at a time. Other whitespace inside the value is kept.
            for (int n = contoCorrenteValue.IndexOf(' '); n >= 0;
                n = contoCorrenteValue.IndexOf(' '))
                contoCorrenteValue = contoCorrenteValue.Remove(n, 1);

            return normalizzaDati(contoCorrenteValue, L_CONTO);
        }

        /// <summary>
        /// Normalizza l'IBAN rimuovendo dall'IBAN tutti i caratteri
        /// non validi.
        /// </summary>
        /// <param name="iban">IBAN da normalizzare</param>
        private static string normalizzaIBAN(string iban) {
            StringBuilder ibanNormz = new StringBuilder();

            // Drops spaces, punctuation and lowercase letters.
            foreach (char ch in iban)
                if ("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".IndexOf(ch) != -1)
                    ibanNormz.Append(ch);

            return ibanNormz.ToString();
        }

        #endregion

        #region Internal Math Methods

        /// <summary>
        /// Conversion routine to convert a string of a alpha characters to
        /// a string of alpha-numeric chars.
        /// </summary>
        /// <param name="value">String to convert</param>
        private static string alfaToNumber(string value) {
            StringBuilder id = new StringBuilder();
            foreach (char ch in value) {
                // A..Z become 10..35, and every other character is copied unchanged, e.g. "IT"
                // becomes "1829". Lowercase input stays as letters and later fails the number
                // parse.
                int charValue =
                    "ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(ch);
                if (charValue != -1)
                    id.Append(charValue + 10);
                else
                    id.Append(ch);
            }
            return id.ToString();
        }

        /// <summary>
        /// Executes a division between a value numeric big and short
        /// to get the result and the rest
        /// </summary>
        /// <param name="operatorA">Number bigger</param>
        /// <param name="operatorB">Number smaller</param>
        /// <returns>An array of string conaining to position equal to result and resto</returns>
        private static string[] integerDivision(string operatorA, string operatorB) {

            // Long division done one digit at a time. The partial value is always below ten times
            // the divisor, so a double holds it exactly.
            StringBuilder result = new StringBuilder();
            StringBuilder value = new StringBuilder();

            double numBase = 0;

            if (!double.TryParse(operatorB, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out numBase)) {
                throw new Exception("Divisore errato");
            }

            for (int i = 0; i < operatorA.Length; i++) {

                value.Append(operatorA.Substring(i, 1));

                string tmpString = value.ToString();
                double valP = 0;

                if (!double.TryParse(tmpString, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out valP)) {
                    throw new Exception("Dividendo Errato");
                }

                int intV = 0;

                // The quotient digit is found by repeated subtraction, which takes at most nine
                // rounds.
                while (valP >= numBase) {
                    valP = valP - numBase;
                    intV++;
                }

                result.Append(intV);
                string rest = valP.ToString("0");

                value = new StringBuilder();
                value.Append(rest);
            }
            // Index 0 is the quotient and index 1 is the remainder. For example, "1234" / "97"
            // gives quotient "12" and remainder "70".
            string[] divResult = new string[2];
            divResult[1] = value.ToString();
            divResult[0] = result.ToString();

            // Leading zeros left by the per-digit quotient are stripped, and a quotient of all
            // zeros becomes "0".
            while (divResult[0].StartsWith("0"))
                divResult[0] = divResult[0].Substring(1);
            if (divResult[0] == "")
                divResult[0] = "0";

            return divResult;
        }

        #endregion

        /// <summary>
        /// IBAN Return Code
        /// </summary>
        public enum IbanValidationReturnCodes {

            /// <summary>
            /// Zero means valid, and every error is negative.
            /// </summary>
            IbanIsValid = 0,
            UnknownError = -1,
            InvalidLength = -10,
            InvalidCountryCode = -11,
            InvalidControlCodeCheck = -12
        }

        /// <summary>
        /// BBAN Return Code
        /// </summary>
        public enum BbanValidationReturnCodes {

            /// <summary>
            /// The values match IbanValidationReturnCodes one to one.
            /// </summary>
            BbanIsValid = 0,
            UnknownError = -1,
            InvalidLength = -10,
            InvalidCountryCode = -11,
            InvalidControlCodeCheck = -12
        }

        /// <summary>
        /// Provides the details of a scomposed iban
        /// </summary>
        public class BankAccountDetails {

            /// <summary>
            /// Set only by the constructor, so an instance never changes.
            /// </summary>
            private string _CountryCode;
            private string _IbanCin;
            private string _Cin;
            private string _Abi;
            private string _Cab;
            private string _AccountNumber;

            public BankAccountDetails(string countryCode,
                string ibanCin,
                string cin,
                string abi,
                string cab,
                string accountNumber) {

                this._CountryCode = countryCode;
                this._IbanCin = ibanCin;
                this._Cin = cin;
                this._Abi = abi;
                this._Cab = cab;
                this._AccountNumber = accountNumber;
            }

            public string CountryCode {
                get { return this._CountryCode; }
            }
            public string IbanCin {
                get { return this._IbanCin; }
            }
            public string Cin {
                get { return this._Cin; }
            }
            public string Abi {
                get { return this._Abi; }
            }
            public string Cab {
                get { return this._Cab; }
            }
            public string AccountNumber {
                get { return this._AccountNumber; }
            }

            public string BBAN {
                get {
                    // 1 + 5 + 5 + 12 characters for details built from a valid code.
                    return this.Cin + this.Abi + this.Cab + this.AccountNumber;
                }
            }

            public string IBAN {
                get {
                    // For details built by ScomposeBBAN, CountryCode and IbanCin are empty, so
                    // this equals BBAN.
                    return this.CountryCode + this.IbanCin + this.Cin + this.Abi + this.Cab + this.AccountNumber;
                }
            }
        }

    }
}
