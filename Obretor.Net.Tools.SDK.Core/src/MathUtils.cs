using System;
using System.Text;
using System.Globalization;

namespace Obretor.Net.Tools.SDK.Core
{
	/// <summary>
	/// Utility misc. para cálculos y maniobras numéricas
	/// </summary>
	public static class MathUtils
	{
		/// <summary>
		/// Trunca los decimales especificados de un valor Double. P.ej: TruncateDecimal(2.345, 2) devolvería 2.34
		/// </summary>
		/// <param name="value">Valor que será truncado</param>
		/// <param name="precision">Número de decimales que queremos obtener</param>
		/// <returns>Valor truncado</returns>
		public static double TruncateDecimal(double value, int precision)
		{
			// The invariant culture always writes the separator as a dot, so the scan below never
			// depends on the thread culture; the fixed-point pattern keeps small values out of
			// exponent form, so 1.5E-05 is scanned as 0.000015.
			string _sValue = value.ToString("0." + new string('#', 340), CultureInfo.InvariantCulture);
			StringBuilder sbValue = new StringBuilder();
			char decimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0];
			bool decimalSeparatorFoundedBefore = false;
			int currDecimal = 0;

			for (int i = 0; i < _sValue.Length; i++)
			{
				// Stop before appending the digit that would exceed the requested count. With
				// 2.345 and precision 2 the copied text is "2.34"; with precision 0 it is "2.",
				// which still parses as 2.
				if (decimalSeparatorFoundedBefore && currDecimal + 1 > precision)
					break;

				sbValue.Append(_sValue[i]);
				if (decimalSeparatorFoundedBefore)
					currDecimal++;
				// The separator itself is copied before any decimal is counted, so currDecimal
				// counts only digits after it.
				if (_sValue[i] == decimalSeparator)
					decimalSeparatorFoundedBefore = true;
			}

			return double.Parse(sbValue.ToString(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Trunca los decimales especificados de un valor Decimal. P.ej: TruncateDecimal(2.345, 2) devolvería 2.34
		/// </summary>
		/// <param name="value">Valor que será truncado</param>
		/// <param name="precision">Número de decimales que queremos obtener</param>
		/// <returns>Valor truncado</returns>
		public static decimal TruncateDecimal(decimal value, int precision)
		{
			// Same text scan as the double overload; decimal keeps trailing zeros, so 2.500 cut to
			// 2 places gives "2.50".
			string _sValue = value.ToString(CultureInfo.InvariantCulture);
			StringBuilder sbValue = new StringBuilder();
			char decimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator.ToCharArray()[0];
			bool decimalSeparatorFoundedBefore = false;
			int currDecimal = 0;

			for (int i = 0; i < _sValue.Length; i++)
			{
				if (decimalSeparatorFoundedBefore && currDecimal + 1 > precision)
					break;

				sbValue.Append(_sValue[i]);
				if (decimalSeparatorFoundedBefore)
					currDecimal++;
				if (_sValue[i] == decimalSeparator)
					decimalSeparatorFoundedBefore = true;
			}

			return decimal.Parse(sbValue.ToString(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Redondea un valor Double hacia arriba según los decimales espedificados. P.ej: RoundUp(2.345, 2) devolvería 2.35
		/// </summary>
		/// <param name="value">Valor que será redondeado</param>
		/// <param name="decimals">Número de decimales que queremos obtener</param>
		/// <returns>Valor redondeado</returns>
        public static double RoundUp(double value, int decimals)
        {
            // Scale, ceiling, unscale: 2.345 * 100 = 234.5, ceiling 235, divided by 100 gives
            // 2.35. Negative values move toward zero, so -2.345 gives -2.34. The scaled value is
            // taken to the 15 digits a double holds, so 1.1 * 100 = 110.00000000000001 counts as 110.
            double dp = Math.Pow(10, Convert.ToDouble(decimals));
            return Math.Ceiling(double.Parse((value * dp).ToString("G15", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)) / dp;    
        }

		/// <summary>
		/// Redondea un valor Decimal hacia arriba según los decimales espedificados. P.ej: RoundUp(2.345, 2) devolvería 2.35
		/// </summary>
		/// <param name="value">Valor que será redondeado</param>
		/// <param name="decimals">Número de decimales que queremos obtener</param>
		/// <returns>Valor redondeado</returns>
        public static decimal RoundUp(decimal value, int decimals)
        {
            // The factor is computed in double and converted to decimal; value * dp can overflow
            // decimal for large values or many decimals.
            decimal dp = Convert.ToDecimal(Math.Pow(10, Convert.ToDouble(decimals)));
            return Math.Ceiling(value * dp) / dp;           
        }                
	}
}
