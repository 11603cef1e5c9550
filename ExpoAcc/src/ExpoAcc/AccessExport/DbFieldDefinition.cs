/*
 * Turns one header pair, a type marker and a field name, into a column description.
 * GetNewFromAccFileDefinition cleans the name, reads the type from the first character of the
 * marker and, for text only, takes the width from the marker length. The private constructor then
 * stores that type and derives the desktop database type through SetFieldType.
 * ConvertObretorFieldTypeToDaoType groups the types the same way to give DAO column types, so the
 * two switches must agree. Instances cannot change once built, because every field is set only
 * during construction.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;



namespace ExpoAcc.AccessExport
{
    /// <summary>
    /// Describes one export column: cleaned name, type from the type marker, and the desktop
    /// database column type derived from it.
    /// </summary>
    public class DbFieldDefinition
    {
        /// <summary>
        /// For the numeric members, the value equals the digit of the marker, for example marker
        /// "2" gives NumericTwoDecimal = 2.
        /// </summary>
        public enum ObretorFieldTypes
        {
            /// <summary>
            /// StringType and DateType sit at 20 and 30, outside the 0 to 9 range, so no member
            /// shares a value with a numeric digit.
            /// </summary>
            UnknonwType = -1,
            StringType = 20,
            DateType = 30,
            NumericInteger = 0,
            NumericOneDecimal = 1,
            NumericTwoDecimal = 2,
            NumericThreeDecimal = 3,
            NumericFourDecimal = 4,
            NumericFiveDecimal = 5,
            NumericSixDecimal = 6,
            NumericSevenDecimal = 7,
            NumericEightDecimal = 8,
            NumericDecimal = 9
        }

        public enum AccessFieldTypes
        {
            /// <summary>
            /// These are this class's own codes, not DAO constants. DAO values come only from
            /// ConvertObretorFieldTypeToDaoType.
            /// </summary>
            UnknonwType = -1,
            StringType = 1,
            DoubleType = 2,
            DateType = 3
        }

        private string _Name;
        private ObretorFieldTypes _ObretorFieldType;
        private AccessFieldTypes _AccessFieldType;
        /// <summary>
        /// This is -1 for every type except text. For text it is the number of characters in the
        /// trimmed marker.
        /// </summary>
        private int _FieldLength;

        /// <summary>
        /// Uses the name, type and length exactly as given. Unlike GetNewFromAccFileDefinition, it
        /// does not trim the name, replace dots or derive a width.
        /// </summary>
        public static DbFieldDefinition GetNew(string Name, ObretorFieldTypes FieldType, int FieldLength)
        {
            return new DbFieldDefinition(Name, FieldType, FieldLength);
        }

        /// <summary>
        /// Returns null when either input is null or empty.
        /// </summary>
        public static DbFieldDefinition GetNewFromAccFileDefinition(string fieldTypeMarker, string FieldName)
        {
            if (string.IsNullOrEmpty(fieldTypeMarker) || string.IsNullOrEmpty(FieldName))
            {
                return null;
            }

            // Trimming comes before the width is taken, so the marker " AAA " gives a text width
            // of 3, not 5.
            fieldTypeMarker = fieldTypeMarker.Trim();
            // Dots are not kept in column names, for example "CLI.COD" becomes "CLI_COD".
            FieldName = FieldName.Trim().Replace(".", "_");

            // These starting values are always overwritten, because the switch below has a default
            // branch.
            var FieldType = ObretorFieldTypes.UnknonwType;
            var FieldLength = -1;

            // Only the first character of the trimmed marker decides the type. Letters match in
            // either case.
            switch ((fieldTypeMarker[0]).ToString().ToUpper())
            {
                case "A":
                    FieldType = ObretorFieldTypes.StringType;
                    // A text field's width is the marker length, for example "AAAAAAAA" gives 8.
                    FieldLength = fieldTypeMarker.Length;
                    break;
                case "D":
                    FieldType = ObretorFieldTypes.DateType;
                    // A length of -1 means the type carries no width.
                    FieldLength = -1;
                    break;
                // A digit maps to the numeric member with that value. Characters after the first
                // are ignored for numbers, so the markers "2" and "2222" both give
                // NumericTwoDecimal.
                case "0":
                    FieldType = ObretorFieldTypes.NumericInteger;
                    FieldLength = -1;
                    break;
                case "1":
                    FieldType = ObretorFieldTypes.NumericOneDecimal;
                    FieldLength = -1;
                    break;
                case "2":
                    FieldType = ObretorFieldTypes.NumericTwoDecimal;
                    FieldLength = -1;
                    break;
                case "3":
                    FieldType = ObretorFieldTypes.NumericThreeDecimal;
                    FieldLength = -1;
                    break;
                case "4":
                    FieldType = ObretorFieldTypes.NumericFourDecimal;
                    FieldLength = -1;
                    break;
                case "5":
                    FieldType = ObretorFieldTypes.NumericFiveDecimal;
                    FieldLength = -1;
                    break;
                case "6":
                    FieldType = ObretorFieldTypes.NumericSixDecimal;
                    FieldLength = -1;
                    break;
                case "7":
                    FieldType = ObretorFieldTypes.NumericSevenDecimal;
                    FieldLength = -1;
                    break;
                case "8":
                    FieldType = ObretorFieldTypes.NumericEightDecimal;
                    FieldLength = -1;
                    break;
                case "9":
                    FieldType = ObretorFieldTypes.NumericDecimal;
                    FieldLength = -1;
                    break;
                // Any other first character, for example "X" or "-", ends here with no width. The
                // field is still returned rather than rejected, so the caller always gets a
                // definition for valid input.
                default:
                    FieldType = ObretorFieldTypes.UnknonwType;
                    FieldLength = -1;
                    break;
            }

            // The constructor derives AccessFieldType from FieldType, so the returned object
            // already carries its desktop column type.
            return new DbFieldDefinition(FieldName, FieldType, FieldLength);
        }

        /// <summary>
        /// Every numeric type, whatever its decimal count, becomes dbDouble. Unknown types fall
        /// back to dbText, matching SetFieldType.
        /// </summary>
        private static DAO.DataTypeEnum ConvertObretorFieldTypeToDaoType(ObretorFieldTypes fieldType)
        {
            switch (fieldType)
            {
                case ObretorFieldTypes.NumericInteger:
                case ObretorFieldTypes.NumericOneDecimal:
                case ObretorFieldTypes.NumericTwoDecimal:
                case ObretorFieldTypes.NumericThreeDecimal:
                case ObretorFieldTypes.NumericFourDecimal:
                case ObretorFieldTypes.NumericFiveDecimal:
                case ObretorFieldTypes.NumericSixDecimal:
                case ObretorFieldTypes.NumericSevenDecimal:
                case ObretorFieldTypes.NumericEightDecimal:
                case ObretorFieldTypes.NumericDecimal:
                    return DAO.DataTypeEnum.dbDouble;

                case ObretorFieldTypes.StringType:
                    return DAO.DataTypeEnum.dbText;
                case ObretorFieldTypes.DateType:
                    return DAO.DataTypeEnum.dbDate;
                default:
                    return DAO.DataTypeEnum.dbText;
            }
        }

        /// <summary>
        /// SetFieldType must run here, because it is the only place _AccessFieldType is assigned.
        /// Without it, AccessFieldType would read as the enum's zero value, which names no member.
        /// </summary>
        private DbFieldDefinition(string Name, ObretorFieldTypes FieldType, int FieldLength)
        {
            _Name = Name;
            SetFieldType(FieldType);
            _FieldLength = FieldLength;
        }

        public string Name
        {
            get { return _Name; }
        }

        public ObretorFieldTypes ObretorFieldType
        {
            get { return _ObretorFieldType; }
        }

        public AccessFieldTypes AccessFieldType
        {
            get { return _AccessFieldType; }
        }

        /// <summary>
        /// A value of -1 marks a field without a width, which covers every non-text type.
        /// </summary>
        public int FieldLength
        {
            get { return _FieldLength; }
        }

        /// <summary>
        /// Keep in step with ConvertObretorFieldTypeToDaoType. Unknown types map to text, so every
        /// field gets a column type.
        /// </summary>
        private void SetFieldType(ObretorFieldTypes FieldType)
        {
            _ObretorFieldType = FieldType;
            // The switch has no default. A value outside the declared members, which can only
            // arrive through GetNew with a cast, leaves _AccessFieldType at the zero default.
            switch (FieldType)
            {
                case ObretorFieldTypes.UnknonwType:
                case ObretorFieldTypes.StringType:
                    _AccessFieldType = AccessFieldTypes.StringType;
                    break;

                case ObretorFieldTypes.NumericInteger:
                case ObretorFieldTypes.NumericOneDecimal:
                case ObretorFieldTypes.NumericTwoDecimal:
                case ObretorFieldTypes.NumericThreeDecimal:
                case ObretorFieldTypes.NumericFourDecimal:
                case ObretorFieldTypes.NumericFiveDecimal:
                case ObretorFieldTypes.NumericSixDecimal:
                case ObretorFieldTypes.NumericSevenDecimal:
                case ObretorFieldTypes.NumericEightDecimal:
                case ObretorFieldTypes.NumericDecimal:
                    // For example, marker "4" gives NumericFourDecimal and marker "0" gives
                    // NumericInteger, and both land here as DoubleType, so the decimal count is
                    // not kept in the column type.
                    _AccessFieldType = AccessFieldTypes.DoubleType;
                    break;

                case ObretorFieldTypes.DateType:
                    _AccessFieldType = AccessFieldTypes.DateType;
                    break;
            }
        }
    }
}
