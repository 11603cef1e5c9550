/*
 * Turns the two tab-separated header lines of an ACC file, one with column types and one with
 * column names, into a table definition, then builds the opening of a SQL INSERT statement from
 * it. The factory validates each line on its own and rejects the whole header with
 * InvalidAccFileHeaderException on any error. It then pairs types and names by position into
 * DbFieldDefinition objects. The field list it fills is what GetInsertQueryDeclarationSection
 * later reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ExpoAcc.AccessExport
{
    public class DbTableDefinition
    {
        string _Name;
        List<DbFieldDefinition> _Fields;
        public string Name
        {
            get { return _Name; }
        }
        public List<DbFieldDefinition> Fields
        {
            get { return _Fields; }
        }
        /// <summary>
        /// Private, so instances come only from GetNewFromAccFile with a field list that has
        /// already passed validation.
        /// </summary>
        private DbTableDefinition(string tableName)
        {
            _Fields = new List<DbFieldDefinition>();
            _Name = tableName;
        }

        public static DbTableDefinition GetNewFromAccFile(string tableName, string FieldsTypesDefinitionsLine, string FieldsNamesDefinitionsLine)
        {
            DbTableDefinition result = new DbTableDefinition(tableName);

            if (string.IsNullOrEmpty(FieldsTypesDefinitionsLine) || string.IsNullOrEmpty(FieldsNamesDefinitionsLine))
            {
                throw new InvalidAccFileHeaderException();
            }
            string[] validationErrors = null;
            // The same errors variable is reused for both lines; each helper overwrites it, so the
            // type errors are checked before the names line is parsed.
            string[] fieldsTypesStrings = ScomposeAndValidateAccFieldsTypesLine(FieldsTypesDefinitionsLine, out validationErrors);

            if (validationErrors != null && validationErrors.Length > 0)
            {
                throw new InvalidAccFileHeaderException("Validazione del tipo delle colonne nel file ACC fallita a causa dei seguenti errori:\r\n" + string.Join("\r\n", validationErrors));
            }

            string[] fieldsNames = ScomposeAndValidateAccFieldsNamesLine(FieldsNamesDefinitionsLine, out validationErrors);

            if (validationErrors != null && validationErrors.Length > 0)
            {
                throw new InvalidAccFileHeaderException("Validazione dei nomi delle colonne nel file ACC fallita a causa dei seguenti errori:\r\n" + string.Join("\r\n", validationErrors));
            }

            // Types and names are matched only by position, so their counts must agree. For
            // example, types "I\tS\tZ" give two types and names "Id\tName\t" give two names, so
            // they pair up.
            if (fieldsTypesStrings == null || fieldsNames == null ||
                fieldsTypesStrings.Length != fieldsNames.Length)
            {
                throw new InvalidAccFileHeaderException(
                    string.Format("Impossibile associare i nomi dei campi ai tipi:  Nomi: {0}, Tipi: {1} ",
                    fieldsNames.Length.ToString(), fieldsTypesStrings.Length.ToString()));
            }

            for (int i = 0; i <= fieldsTypesStrings.GetUpperBound(0) && i <= fieldsNames.GetUpperBound(0); i++)
            {
                DbFieldDefinition pf = DbFieldDefinition.GetNewFromAccFileDefinition(fieldsTypesStrings[i], fieldsNames[i]);
                // A null result from the field factory means that pair could not be turned into a
                // field; the message reports the zero-based position i.
                if (pf == null)
                {
                    throw new InvalidAccFileHeaderException("Il campo n. " + i.ToString() + " non è processabile, nome o tipo mancante");
                }
                else
                {
                    result.Fields.Add(pf);
                }
            }

            return result;
        }

        private static string[] ScomposeAndValidateAccFieldsTypesLine(string fieldsTypesDefinitions, out string[] errors)
        {
            int nextToken = 0;
            List<string> errs = new List<string>();
            List<string> outStrings = new List<string>();
            string[] tokens = fieldsTypesDefinitions.Split('\t');
            errors = null;
            // Reading stops at the first token equal to "Z", compared case-insensitively, or at
            // the end of the line; tokens after "Z" are ignored.
            while (nextToken <= tokens.GetUpperBound(0) && string.Compare(tokens[nextToken], "Z", true) != 0)
            {

                // A blank type is recorded as an error by its zero-based index and is not added to
                // the output, so the remaining types shift down one position.
                if (string.IsNullOrEmpty(tokens[nextToken]) || tokens[nextToken].Trim().Length == 0)
                {
                    errs.Add(string.Format("Il tipo della colonna '{0}' non è valido", nextToken.ToString()));
                }
                else
                {
                    outStrings.Add(tokens[nextToken]);
                }
                nextToken += 1;
            }
            errors = errs.ToArray();
            return outStrings.ToArray();
        }

        private static string[] ScomposeAndValidateAccFieldsNamesLine(string fieldsNamesDefinitions, out string[] errors)
        {
            int nextToken = 0;
            List<string> outStrings = new List<string>();
            List<string> errs = new List<string>();
            string[] tokens = fieldsNamesDefinitions.Split('\t');
            errors = null;
            while (nextToken <= tokens.GetUpperBound(0))
            {
                // A blank last token, as left by a trailing tab, is dropped silently instead of
                // being treated as an error.
                if (nextToken == tokens.GetUpperBound(0) && (string.IsNullOrEmpty(tokens[nextToken]) || tokens[nextToken].Trim().Length == 0))
                {
                    break; // l'ultimo campo è farlocco
                }
                if (string.IsNullOrEmpty(tokens[nextToken]) || tokens[nextToken].Trim().Length == 0)
                {
                    errs.Add(string.Format("Il nome della colonna '{0}' non è valido", nextToken.ToString()));
                }
                else if (tokens[nextToken].IndexOfAny(new char[] { '[', ']' }) >= 0)
                {
                    errs.Add(string.Format("Il nome della colonna '{0}' contiene caratteri non ammessi", nextToken.ToString()));
                }
                else
                {
                    outStrings.Add(tokens[nextToken]);
                }
                nextToken += 1;
            }
            errors = errs.ToArray();
            return outStrings.ToArray();
        }


        /// <summary>
        /// Lists the fields in order inside brackets, separated by " ,". The table name is not
        /// bracketed. For table T with fields A and B this gives "INSERT INTO T ([A] ,[B])", and
        /// with no fields it gives "INSERT INTO T ()".
        /// </summary>
        public string GetInsertQueryDeclarationSection()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("INSERT INTO {0} (", Name);

            for (int i = 0; i <= (_Fields.Count - 1); i++)
            {
                if (i > 0)
                {
                    sb.Append(" ,");
                }
                sb.AppendFormat("[{0}]", _Fields[i].Name);
            }

            sb.Append(")");

            return sb.ToString();
        }
    }
}
