/*
 * Holds a non-negative quantity as a mantissa in _counts, scaled by 10^9, times 1000 to the power
 * _thousands, and prints it with a K, M, B, T or lowercase-letter postfix. Text enters through
 * ParseInternal and SetCounts. Each arithmetic method except Divide returns a new instance
 * normalised by FixOverflow, and the comparisons rely on that normalisation.
 */
using System;
using System.Text.RegularExpressions;

using Debug = UnityEngine.Debug;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Obvaria.BlipBlop.Data {
    [Serializable]
    public class ExtremelyBigCountingNumber {
        private const int PRECISION = 9;
        private static readonly ulong PRECISION_MULTIPLIER = (ulong)Math.Pow(10, PRECISION);

        /// <summary>
        /// Mantissa times 10^9, scaled by the power of 1000 in _thousands: 2.5K is 2,500,000,000
        /// counts with _thousands 1.
        /// </summary>
        [SerializeField, HideInInspector]
        private ulong _counts;

        [SerializeField, HideInInspector]
        private ulong _thousands;

		public ExtremelyBigCountingNumber() {
			FixOverflow();
		}

		public ExtremelyBigCountingNumber(int value) {
			ParseInternal(value.ToString());
		}

		public ExtremelyBigCountingNumber(string value) {
			ParseInternal(value);
		}
		public ExtremelyBigCountingNumber(ExtremelyBigCountingNumber other) {
			this._counts = other._counts;
			this._thousands = other._thousands;
		}

        public ExtremelyBigCountingNumber(double counts, string postfix)
            : this(counts, GetThousands(postfix)) {
        }

        /// <summary>
        /// A count above 1000 or at most zero leaves the value at zero; exactly 1000 is kept, and
        /// FixOverflow turns 1000 K into 1 M.
        /// </summary>
        public ExtremelyBigCountingNumber(double counts, ulong thousands) {
			if (counts > 1000) {				
				return;
			}
			if (counts <= 0) {
				return;
			}

            // FixOverflow normalises a count below 1 with a postfix, so 0.5K is 500.
            _counts = (ulong)(counts * PRECISION_MULTIPLIER);
            _thousands = thousands;
            FixOverflow();
        }

        [ShowInInspector]
        public string number {
            get { return ToString(PRECISION); }
            set { ParseInternal(value); }
        }

        public static ExtremelyBigCountingNumber Parse(string s) {
            var result = new ExtremelyBigCountingNumber();
            result.ParseInternal(s);
            return result;
        }

        /// <summary>
        /// Empty is 0 and K to T are 1 to 4; anything else is read as bijective base-26 letters
        /// above 4, so a is 5, z is 30 and aa is 4 + 1 + 26 = 31.
        /// </summary>
        public static ulong GetThousands(string postfix) {
            if (string.IsNullOrEmpty(postfix)) { return 0; }
            if (postfix.Length == 1) {
                if (postfix[0] == 'K') { return 1; }
                if (postfix[0] == 'M') { return 2; }
                if (postfix[0] == 'B') { return 3; }
                if (postfix[0] == 'T') { return 4; }
            }
            ulong id = 4;
            ulong m = 1;
            for (int i = postfix.Length - 1; i >= 0; i--) {
                id += (ulong)(postfix[i] - 'a' + 1) * m;
                m *= 26;
            }
            return id;
        }

        /// <summary>
        /// Inverse of GetThousands: subtracting one before each modulo and division gives digits
        /// without a zero, so 31 becomes 27, which yields a and leaves 1, which yields another a:
        /// aa.
        /// </summary>
        public static string GetPostfix(ulong thousands) {
            if (thousands == 0) { return string.Empty; }
            if (thousands == 1) { return "K"; }
            if (thousands == 2) { return "M"; }
            if (thousands == 3) { return "B"; }
            if (thousands == 4) { return "T"; }
            string postfix = string.Empty;
            thousands -= 4;
            while (thousands > 0) {
                postfix = (char)('a' + (thousands - 1) % 26) + postfix;
                thousands = (thousands - 1) / 26;
            }
            return postfix;
        }

		/// <summary>
		/// Scales the mantissa with the smaller exponent down by 1000^delta and adds. A gap above
		/// three powers falls below the nine stored decimals, so the larger operand is copied.
		/// Example: 500 + 1.5K gives 1.5e9 + 5e11 / 1000 = 2e9 counts at _thousands 1, which is 2K.
		/// </summary>
		public ExtremelyBigCountingNumber Add(ExtremelyBigCountingNumber other) {			
			int compare = _thousands.CompareTo(other._thousands);
            if (compare < 0) {
                ulong delta = other._thousands - _thousands;
                if (delta > 3) { return new ExtremelyBigCountingNumber(other); }
                double adm = Math.Pow(1000, delta);

                var result = new ExtremelyBigCountingNumber {
                    _counts = (ulong)(other._counts + _counts / adm),
                    _thousands = other._thousands
                };
                result.FixOverflow();
                return result;
            } else if (compare > 0) {
				ulong delta = _thousands - other._thousands;
				if (delta > 3) { return new ExtremelyBigCountingNumber(this); }
				double adm = Math.Pow(1000, delta);

                var result = new ExtremelyBigCountingNumber {
                    _counts = (ulong)(_counts + other._counts / adm),
                    _thousands = _thousands
                };
                result.FixOverflow();
                return result;
            } else {
                var result = new ExtremelyBigCountingNumber {
                    _counts = _counts + other._counts,
                    _thousands = _thousands
                };
                result.FixOverflow();
                return result;
            }
        }

        /// <summary>
        /// Clamps at zero: a smaller exponent means a smaller normalised value, as does an equal
        /// exponent with a larger other mantissa. Otherwise the other is scaled down first, so 1K -
        /// 999 gives 1e9 - 9.99e8 = 1e6 counts at _thousands 1, which FixOverflow turns into 1.
        /// </summary>
        public ExtremelyBigCountingNumber Subtract(ExtremelyBigCountingNumber other) {
            int compare = _thousands.CompareTo(other._thousands);            

            if (compare < 0) {
                var result = new ExtremelyBigCountingNumber{
				    _counts = 0,
				    _thousands = 0
			    };
                result.FixOverflow();
                return result;
            } else if (compare > 0) {
				ulong delta = _thousands - other._thousands;
				if (delta > 3) { return new ExtremelyBigCountingNumber(this); }
				double adm = Math.Pow(1000, delta);

                var result = new ExtremelyBigCountingNumber {
                    _counts = (ulong)(_counts - (other._counts / adm)),
                    _thousands = _thousands
                };
                result.FixOverflow();
                return result;
            } else {
                var result = new ExtremelyBigCountingNumber {
                    _counts = _counts >= other._counts ? _counts - other._counts : 0,
                    _thousands = _counts >= other._counts ? _thousands : 0
                };
                result.FixOverflow();
                return result;
            }
        }

        /// <summary>
        /// Comparing exponents first holds only because FixOverflow keeps each mantissa with a
        /// nonzero exponent in [1, 1000).
        /// </summary>
        public bool IsGreaterThan(ExtremelyBigCountingNumber other) {
            int compare = _thousands.CompareTo(other._thousands);

            if (compare < 0) {
                return false;
            } else if (compare > 0) {
                return true;
            }

            return _counts > other._counts;
        }

        /// <summary>
        /// Mantissas multiply as doubles and exponents add: 2K times 3K is mantissa 6 at _thousands
        /// 2, which is 6M.
        /// </summary>
        public ExtremelyBigCountingNumber Multiply(ExtremelyBigCountingNumber other) {
            var result = new ExtremelyBigCountingNumber {
                _counts = (ulong)(((double)_counts / PRECISION_MULTIPLIER) * ((double)other._counts / PRECISION_MULTIPLIER) * PRECISION_MULTIPLIER),
                _thousands = _thousands + other._thousands,
            };
            result.FixOverflow();
            return result;
        }

        /// <summary>
        /// Returns a plain double; a zero divisor gives Infinity or NaN instead of an exception.
        /// </summary>
        public double Divide(ExtremelyBigCountingNumber other) {
            if (other._thousands > _thousands) {
                return (double)_counts / other._counts / Math.Pow(1000, other._thousands - _thousands);
            } else {
                return (((double)_counts / other._counts) * Math.Pow(1000, _thousands - other._thousands));
            }
        }

        /// <summary>
        /// When the divisor has the larger exponent, 1000^(3 - delta) folds the 10^9 scale and the
        /// 1000^-delta shift into a count at _thousands 0. For example, 1K / 2M gives 0.5 * 10^6 =
        /// 500,000 counts, which is 0.0005.
        /// </summary>
        public ExtremelyBigCountingNumber DivideLarge(ExtremelyBigCountingNumber other) {
            if (other._thousands > _thousands) {
                ulong delta = other._thousands - _thousands;
                if (delta > 3) { return new ExtremelyBigCountingNumber(); }
                var result = new ExtremelyBigCountingNumber {
                    _counts = (ulong)(((double)_counts / other._counts) * Math.Pow(1000, 3 - delta)),
                    _thousands = 0,
                };
                result.FixOverflow();
                return result;
            } else {
                var result = new ExtremelyBigCountingNumber {
                    _counts = (ulong)(((double)_counts / other._counts) * PRECISION_MULTIPLIER),
                    _thousands = _thousands - other._thousands,
                };
                result.FixOverflow();
                return result;
            }
        }

        /// <summary>
        /// SetCounts adds to the exponent set here, so (500K)^3 starts at _thousands 3 with
        /// mantissa 1.25e8 and ends as 125 at _thousands 5, printed 125a.
        /// </summary>
        public ExtremelyBigCountingNumber Pow(ulong exp) {
            var result = new ExtremelyBigCountingNumber {
                _thousands = _thousands * exp,
            };
            result.SetCounts(Math.Pow(((double)_counts / PRECISION_MULTIPLIER), exp));
            result.FixOverflow();
            return result;
        }

        public override string ToString() {
            return ToString(1);
        }

        public string ToString(int decimals) {
            // Each NUL of new char[decimals] becomes #, so decimals 1 builds {0:##0.#}{1}.
            // Trailing zeros drop (2K, not 2.0K), and the separator follows the current culture.
            string dyn = "{0:##0." + new String(new char[decimals]).Replace("\0", "#") + "}{1}";
            return string.Format(dyn,
                (double)_counts / PRECISION_MULTIPLIER, GetPostfix(_thousands));
        }

        public string ToHighscoreString() {
            return ToString(3);
        }

        private void ParseInternal(string s) {
            // Commas become dots, so text printed under a comma-decimal culture parses back; no
            // match or a failed parse, such as 1.2.3, leaves zero.
            var m = Regex.Match(s, @"([0-9.,]+)([a-zKMBT]*)");
            double amount;
            if (!m.Success || !double.TryParse(m.Groups[1].Value.Replace(',', '.'),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out amount)) {
                _counts = 0;
                _thousands = 0;
                return;
            }

            _thousands = GetThousands(m.Groups[2].Value);
            SetCounts(amount);

            FixOverflow();
        }

        private void SetCounts(double amount) {
            // Factors of 1000 move into _thousands while the amount is a double, as the cast to
            // ulong would saturate from about 1.8 x 10^10.
            while (amount >= 1000) {
                amount /= 1000;
                _thousands++;
            }
            // Parsing 1500 divides once to 1.5, giving 1.5e9 counts at _thousands 1.
            _counts = (ulong)(amount * PRECISION_MULTIPLIER);
        }

		/// <summary>
		/// Keeps _counts in [10^9, 10^12) while _thousands is above 0. Shifting down drops the
		/// three lowest digits, and a zero count drains _thousands to 0.
		/// </summary>
		private void FixOverflow() {
			while (_counts >= (1000 * PRECISION_MULTIPLIER)) {
                _counts /= 1000;
				_thousands++;
			}

			while (_counts < PRECISION_MULTIPLIER && _thousands > 0) {
                _counts *= 1000;
				_thousands--;
			}
		}
	}
}
