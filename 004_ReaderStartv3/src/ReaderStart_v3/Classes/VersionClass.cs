/*
 * Holds a version of up to four parts (major, minor, sub and build), any of which may be absent,
 * and raises Caliburn.Micro change notifications so bound views follow it. Every change goes
 * through Set, which assigns the parts, announces the derived text forms and then recomputes a
 * fixed set of boolean threshold flags. To do that it packs major, minor and sub into one 64-bit
 * value. Instances are built from numbers or parsed from a dotted string, and the kernel flag only
 * changes how minor and sub are zero-padded in text. Equality compares all four parts, while the
 * flags and the < and > operators use the packed value and ignore build.
 */
using Caliburn.Micro;
using System.Text.RegularExpressions;

namespace ReaderStartV3.Classes
{
    public class VersionClass : PropertyChangedBase
    {
        #region data members

        /// <summary>
        /// Selects padding in the three text properties and takes no part in Equals or GetHashCode;
        /// any Set call that omits it, Clear included, resets it to false.
        /// </summary>
        private bool _kernel = false;

        /// <summary>
        /// A null part means that part is absent; it is shown as nothing in text and counts as 0 in
        /// every packed comparison.
        /// </summary>
        private ushort? _hVer = null;
        private ushort? _lVer = null;
        private ushort? _subVer = null;
        private uint? _build = null;

        /// <summary>
        /// Cached threshold results, written only by UpdateGreaterEqual, so they are current only
        /// after a Set call.
        /// </summary>
        private bool _greaterEqualV10200;
        private bool _greaterEqualV10400;
        private bool _greaterEqualV10700;
        private bool _greaterEqualV10800;
        private bool _greaterV10800;
        private bool _greaterEqualV10900;
        private bool _greaterEqualV19900;
        private bool _greaterEqualV30002;
        private bool _greaterEqualV30004;
        private bool _greaterEqualV30200;
        private bool _greaterEqualV30502;
        private bool _greaterEqualV30504;
        private bool _greaterEqualV30506;
        private bool _greaterEqualV30507;
        private bool _greaterEqualV30700;
        private bool _greaterEqualV30704;
        private bool _greaterEqualV30708;
        private bool _greaterEqualV30800;
        private bool _greaterV30800;
        private bool _greaterEqualV30802;
        private bool _greaterEqualV30804;
        private bool _greaterEqualV30808;
        private bool _greaterV30900;
        private bool _lessV30000;
        private bool _lessEqualV30708;
        #endregion

        #region properties

        /// <summary>
        /// Packing layout: major in bits 32 to 47, minor in bits 16 to 31, sub in bits 0 to 15.
        /// Each part is a ushort, so the fields never overlap, and ordering the packed numbers
        /// orders versions by major, then minor, then sub.
        /// </summary>
        private const byte HVERSHIFT = 32;
        private const byte LVERSHIFT = 16;
        /// <summary>
        /// IsEmpty is also announced because it is computed from this part and has no setter of its
        /// own.
        /// </summary>
        public ushort? HVer
        {
            get { return _hVer; }
            private set
            {
                if (_hVer != value)
                {
                    _hVer = value;
                    NotifyOfPropertyChange(() => HVer);
                    NotifyOfPropertyChange(() => IsEmpty);
                }
            }
        }

        public ushort? LVer
        {
            get { return _lVer; }
            private set
            {
                if (_lVer != value)
                {
                    _lVer = value;
                    NotifyOfPropertyChange(() => LVer);
                    NotifyOfPropertyChange(() => IsEmpty);
                }
            }
        }

        public ushort? SubVer
        {
            get { return _subVer; }
            private set
            {
                if (_subVer != value)
                {
                    _subVer = value;
                    NotifyOfPropertyChange(() => SubVer);
                    NotifyOfPropertyChange(() => IsEmpty);
                }
            }
        }

        /// <summary>
        /// Build is stored, shown and compared by Equals, but it never enters the packed value
        /// behind the flags and the &lt; and &gt; operators.
        /// </summary>
        public uint? Build
        {
            get { return _build; }
            private set
            {
                if (_build != value)
                {
                    _build = value;
                    NotifyOfPropertyChange(() => Build);
                    NotifyOfPropertyChange(() => IsEmpty);
                }
            }
        }

        /// <summary>
        /// Every flag property follows this pattern: a private setter that raises a notification
        /// only when the value flips. A binding therefore sees an event only when a Set call moves
        /// the version across that threshold.
        /// </summary>
        public bool GreaterEqualV10200
        {
            get { return _greaterEqualV10200; }
            private set
            {
                if (_greaterEqualV10200 != value)
                {
                    _greaterEqualV10200 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV10200);
                }
            }
        }

        public bool GreaterEqualV10400
        {
            get { return _greaterEqualV10400; }
            private set
            {
                if (_greaterEqualV10400 != value)
                {
                    _greaterEqualV10400 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV10400);
                }
            }
        }

        public bool GreaterEqualV10700
        {
            get { return _greaterEqualV10700; }
            private set
            {
                if (_greaterEqualV10700 != value)
                {
                    _greaterEqualV10700 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV10700);
                }
            }
        }

        public bool GreaterEqualV10800
        {
            get { return _greaterEqualV10800; }
            private set
            {
                if (_greaterEqualV10800 != value)
                {
                    _greaterEqualV10800 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV10800);
                }
            }
        }

        public bool GreaterV10800
        {
            get { return _greaterV10800; }
            private set
            {
                if (_greaterV10800 != value)
                {
                    _greaterV10800 = value;
                    NotifyOfPropertyChange(() => GreaterV10800);
                }
            }
        }

        public bool GreaterEqualV10900
        {
            get { return _greaterEqualV10900; }
            private set
            {
                if (_greaterEqualV10900 != value)
                {
                    _greaterEqualV10900 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV10900);
                }
            }
        }

        public bool GreaterEqualV19900
        {
            get { return _greaterEqualV19900; }
            private set
            {
                if (_greaterEqualV19900 != value)
                {
                    _greaterEqualV19900 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV19900);
                }
            }
        }

        public bool GreaterEqualV30002
        {
            get { return _greaterEqualV30002; }
            private set
            {
                if (_greaterEqualV30002 != value)
                {
                    _greaterEqualV30002 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30002);
                }
            }
        }

        public bool GreaterEqualV30004
        {
            get { return _greaterEqualV30004; }
            private set
            {
                if (_greaterEqualV30004 != value)
                {
                    _greaterEqualV30004 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30004);
                }
            }
        }

        public bool GreaterEqualV30200
        {
            get { return _greaterEqualV30200; }
            private set
            {
                if (_greaterEqualV30200 != value)
                {
                    _greaterEqualV30200 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30200);
                }
            }
        }

        public bool GreaterEqualV30502
        {
            get { return _greaterEqualV30502; }
            private set
            {
                if (_greaterEqualV30502 != value)
                {
                    _greaterEqualV30502 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30502);
                }
            }
        }

        public bool GreaterEqualV30504
        {
            get { return _greaterEqualV30504; }
            private set
            {
                if (_greaterEqualV30504 != value)
                {
                    _greaterEqualV30504 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30504);
                }
            }
        }

        public bool GreaterEqualV30506
        {
            get { return _greaterEqualV30506; }
            private set
            {
                if (_greaterEqualV30506 != value)
                {
                    _greaterEqualV30506 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30506);
                }
            }
        }

        public bool GreaterEqualV30507
        {
            get { return _greaterEqualV30507; }
            private set
            {
                if (_greaterEqualV30507 != value)
                {
                    _greaterEqualV30507 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30507);
                }
            }
        }

        public bool GreaterEqualV30700
        {
            get { return _greaterEqualV30700; }
            private set
            {
                if (_greaterEqualV30700 != value)
                {
                    _greaterEqualV30700 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30700);
                }
            }
        }

        public bool GreaterEqualV30704
        {
            get { return _greaterEqualV30704; }
            private set
            {
                if (_greaterEqualV30704 != value)
                {
                    _greaterEqualV30704 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30704);
                }
            }
        }

        public bool GreaterEqualV30708
        {
            get { return _greaterEqualV30708; }
            private set
            {
                if (_greaterEqualV30708 != value)
                {
                    _greaterEqualV30708 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30708);
                }
            }
        }

        public bool GreaterEqualV30800
        {
            get { return _greaterEqualV30800; }
            private set
            {
                if (_greaterEqualV30800 != value)
                {
                    _greaterEqualV30800 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30800);
                }
            }
        }

        public bool GreaterV30800
        {
            get { return _greaterV30800; }
            private set
            {
                if (_greaterV30800 != value)
                {
                    _greaterV30800 = value;
                    NotifyOfPropertyChange(() => GreaterV30800);
                }
            }
        }

        public bool GreaterEqualV30802
        {
            get { return _greaterEqualV30802; }
            private set
            {
                if (_greaterEqualV30802 != value)
                {
                    _greaterEqualV30802 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30802);
                }
            }
        }

        public bool GreaterEqualV30804
        {
            get { return _greaterEqualV30804; }
            private set
            {
                if (_greaterEqualV30804 != value)
                {
                    _greaterEqualV30804 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30804);
                }
            }
        }

        public bool GreaterEqualV30808
        {
            get { return _greaterEqualV30808; }
            private set
            {
                if (_greaterEqualV30808 != value)
                {
                    _greaterEqualV30808 = value;
                    NotifyOfPropertyChange(() => GreaterEqualV30808);
                }
            }
        }

        public bool GreaterV30900
        {
            get { return _greaterV30900; }
            private set
            {
                if (_greaterV30900 != value)
                {
                    _greaterV30900 = value;
                    NotifyOfPropertyChange(() => GreaterV30900);
                }
            }
        }

        public bool LessV30000
        {
            get { return _lessV30000; }
            private set
            {
                if (_lessV30000 != value)
                {
                    _lessV30000 = value;
                    NotifyOfPropertyChange(() => LessV30000);
                }
            }
        }

        public bool LessEqualV30708
        {
            get { return _lessEqualV30708; }
            private set
            {
                if (_lessEqualV30708 != value)
                {
                    _lessEqualV30708 = value;
                    NotifyOfPropertyChange(() => LessEqualV30708);
                }
            }
        }

        /// <summary>
        /// Computed on each read from the four fields; the four part setters raise its
        /// notification.
        /// </summary>
        public bool IsEmpty
        {
            get { return !_hVer.HasValue && !_lVer.HasValue && !_subVer.HasValue && !_build.HasValue; }
        }
        #endregion

        #region constructors

        /// <summary>
        /// Does not call Set, so every threshold flag stays false here. After Clear, by contrast,
        /// LessV30000 and LessEqualV30708 are true.
        /// </summary>
        public VersionClass() { }

        /// <summary>
        /// The version string must not be null, since Regex.Match throws on null input. Kernel is
        /// passed through to Set and only affects formatting.
        /// </summary>
        public VersionClass(string version, bool kernel = false)
        {
            Match m = Regex.Match(version, @"(?<High>\d*)\.?(?<Low>\d*)\.?(?<Sub>\d*)\.?(?<Build>\d*)");
            if (m.Success)
            {
                ushort hVer;
                ushort lVer;
                ushort subVer;
                uint build;

                // TryParse fails on an empty group and on a number too large for the type, for
                // example "70000" for a ushort, and that part then becomes null rather than an
                // error.
                ushort? higher = ushort.TryParse(m.Groups["High"]?.Value, out hVer) ? (ushort?)hVer : null;
                ushort? lower = ushort.TryParse(m.Groups["Low"]?.Value, out lVer) ? (ushort?)lVer : null;
                ushort? sub = ushort.TryParse(m.Groups["Sub"]?.Value, out subVer) ? (ushort?)subVer : null;
                uint? build_ver = uint.TryParse(m.Groups["Build"]?.Value, out build) ? (uint?)build : null;

                // Set runs even when every part is null, so an unparseable string still gets flags
                // computed for packed value 0.
                Set(higher, lower, sub, build_ver, kernel);
            }
        }

        /// <summary>
        /// Build defaults to 0 rather than null, so AsString ends with " Build: 0" and the instance
        /// is not equal to one parsed from "x.y.z" without a build.
        /// </summary>
        public VersionClass(ushort hVer, ushort lVer, ushort subVer)
            : this(hVer, lVer, subVer, 0) { }

        public VersionClass(ushort hVer, ushort lVer, ushort subVer, uint build)
            : this(hVer, lVer, subVer, build, false) { }

        public VersionClass(ushort hVer, ushort lVer, ushort subVer, uint build, bool kernel)
        {
            Set(hVer, lVer, subVer, build, kernel);
        }
        #endregion

        /// <summary>
        /// Order matters: the four parts are assigned first because UpdateGreaterEqual reads them
        /// through the properties. If the flags were computed before the assignments, they would
        /// describe the previous version.
        /// </summary>
        public void Set(ushort? hVer, ushort? lVer, ushort? subVer, uint? build, bool kernel = false)
        {
            this.HVer = hVer;
            this.LVer = lVer;
            this.SubVer = subVer;
            this.Build = build;

            _kernel = kernel;

            // The three text properties have no setters, so their change is announced here, on
            // every Set call, even when the parts did not change.
            NotifyOfPropertyChange(() => AsString);
            NotifyOfPropertyChange(() => NumericOnly);
            NotifyOfPropertyChange(() => HighLowSubAsString);

            UpdateGreaterEqual();
        }

        /// <summary>
        /// Also resets the kernel flag to false. Packed value 0 makes LessV30000 and
        /// LessEqualV30708 true and every other flag false.
        /// </summary>
        public void Clear()
        {
            Set(null, null, null, null);
        }

        /// <summary>
        /// Missing parts count as 0 and build is ignored, so 3.8 and 3.8.0 Build 99 yield identical
        /// flags.
        /// </summary>
        private void UpdateGreaterEqual()
        {
            ushort hVer = HVer ?? default(ushort);
            ushort lVer = LVer ?? default(ushort);
            ushort subVer = SubVer ?? default(ushort);

            // Example for 3.8.4: (3 << 32) = 12884901888, (8 << 16) = 524288, plus 4, giving
            // 12885426180. That is exactly the GreaterEqualV30804 threshold, so that flag is true
            // and GreaterEqualV30808 is false.
            ulong val = ((ulong)hVer << HVERSHIFT) | (uint)(lVer << LVERSHIFT) | subVer;
            // Each threshold is written in the same packed form. For example, 4295098368 = (1 <<
            // 32) | (2 << 16) | 0, so GreaterEqualV10200 is true from major 1, minor 2, sub 0
            // onward.
            GreaterEqualV10200 = val >= 4295098368u;
            GreaterEqualV10400 = val >= 4295229440u;
            GreaterEqualV10700 = val >= 4295426048u;
            GreaterEqualV10800 = val >= 4295491584u;
            // Strict comparison: the threshold version itself gives false here while
            // GreaterEqualV10800 gives true, and one sub step higher makes both true.
            GreaterV10800 = val > 4295491584u;
            GreaterEqualV10900 = val >= 4295557120u;
            GreaterEqualV19900 = val >= 4301455360u;

            // 12884901890 is (3 << 32) plus 2, that is major 3, minor 0, sub 2.
            GreaterEqualV30002 = val >= 12884901890;
            GreaterEqualV30004 = val >= 12884901892;
            GreaterEqualV30200 = val >= 12885032960;
            GreaterEqualV30502 = val >= 12885229570;
            GreaterEqualV30504 = val >= 12885229572;
            GreaterEqualV30506 = val >= 12885229574;
            GreaterEqualV30507 = val >= 12885229575;
            GreaterEqualV30700 = val >= 12885360640;
            GreaterEqualV30704 = val >= 12885360644;
            GreaterEqualV30708 = val >= 12885360648;
            GreaterEqualV30800 = val >= 12885426176;
            GreaterV30800 = val > 12885426176;
            GreaterEqualV30802 = val >= 12885426178;
            GreaterEqualV30804 = val >= 12885426180;
            GreaterEqualV30808 = val >= 12885426184;
            // Strict comparison against (3 << 32) | (9 << 16): a version with major 3, minor 9 and
            // sub 0 gives false, and sub 1 gives true.
            GreaterV30900 = val > 12885491712u;

            // True for any major below 3, including an empty version, whose packed value is 0.
            LessV30000 = val < 12884901888;
            LessEqualV30708 = val <= 12885360648;
        }

        /// <summary>
        /// Example: 3, 8, 4 with build 12 gives "3.08.04 Build: 12" by default and "3.8.4 Build:
        /// 12" with kernel set. A null part is skipped with no placeholder.
        /// </summary>
        public string AsString
        {
            get
            {
                string asString = string.Empty;
                if (_hVer.HasValue)
                {
                    asString += _hVer.Value;
                }
                if (_lVer.HasValue)
                {
                    // The "00" format pads to at least two digits, so 8 becomes "08"; it never
                    // truncates, so 123 stays "123". The "0" format leaves the number unpadded.
                    asString += "." + _lVer.Value.ToString(_kernel ? "0" : "00");
                }
                if (_subVer.HasValue)
                {
                    asString += "." + _subVer.Value.ToString(_kernel ? "0" : "00");
                }
                if (_build.HasValue)
                {
                    // Appended even when the other parts are null, so a version holding only build
                    // 7 reads " Build: 7", with a leading space.
                    asString += string.Format(" Build: {0}", _build);
                }
                return asString;
            }
        }

        public string NumericOnly
        {
            get
            {
                string asString = string.Empty;
                if (_hVer.HasValue)
                {
                    asString += _hVer.Value;
                }
                if (_lVer.HasValue)
                {
                    asString += "." + _lVer.Value.ToString(_kernel ? "0" : "00");
                }
                if (_subVer.HasValue)
                {
                    asString += "." + _subVer.Value.ToString(_kernel ? "0" : "00");
                }
                if (_build.HasValue)
                {
                    asString += string.Format(".{0}", _build);
                }
                return asString;
            }
        }

        /// <summary>
        /// The same text as AsString up to the sub part; build is never included.
        /// </summary>
        public string HighLowSubAsString
        {
            get
            {
                string asString = string.Empty;
                if (_hVer.HasValue)
                {
                    asString += _hVer.Value;
                }
                if (_lVer.HasValue)
                {
                    asString += "." + _lVer.Value.ToString(_kernel ? "0" : "00");
                }
                if (_subVer.HasValue)
                {
                    asString += "." + _subVer.Value.ToString(_kernel ? "0" : "00");
                }

                return asString;
            }
        }

        /// <summary>
        /// Compares all four parts as nullables, so a null part differs from 0 and a build of null
        /// differs from a build of 0. The kernel flag is not compared.
        /// </summary>
        private bool Equals(VersionClass other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return HVer == other.HVer && LVer == other.LVer && SubVer == other.SubVer && Build == other.Build;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so an instance of a derived type is never
            // equal to a plain VersionClass with the same parts.
            return obj.GetType() == GetType() && Equals((VersionClass)obj);
        }

        /// <summary>
        /// Combines the four parts by multiply-by-397 and xor, with unchecked wrap-around on
        /// overflow; a null part contributes 0. The hash follows the mutable parts, so an instance
        /// used as a dictionary key or set member must not be changed through Set or Clear.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = HVer.GetHashCode();
                hashCode = (hashCode * 397) ^ LVer.GetHashCode();
                hashCode = (hashCode * 397) ^ SubVer.GetHashCode();
                hashCode = (hashCode * 397) ^ Build.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Returns false when either side is null or both sides are the same object. Otherwise it
        /// packs each side exactly as UpdateGreaterEqual does and compares the numbers, ignoring
        /// build.
        /// </summary>
        private static bool GreaterThan(VersionClass left, VersionClass right)
        {
            if (left is null)
            {
                return false;
            }
            if (right is null)
            {
                return false;
            }
            if (ReferenceEquals(left, right))
            {
                return false;
            }

            ushort lHVer = left.HVer ?? default(ushort);
            ushort lLVer = left.LVer ?? default(ushort);
            ushort lSubVer = left.SubVer ?? default(ushort);

            ushort rHVer = right.HVer ?? default(ushort);
            ushort rLVer = right.LVer ?? default(ushort);
            ushort rSubVer = right.SubVer ?? default(ushort);

            ulong lVal = ((ulong)lHVer << HVERSHIFT) | (uint)(lLVer << LVERSHIFT) | lSubVer;
            ulong rVal = ((ulong)rHVer << HVERSHIFT) | (uint)(rLVer << LVERSHIFT) | rSubVer;

            return lVal > rVal;
        }

        /// <summary>
        /// Mirror of GreaterThan with the same null and same-object rules. Because build is
        /// ignored, neither method is true for two versions that differ only in build.
        /// </summary>
        private static bool LessThan(VersionClass left, VersionClass right)
        {
            if (left is null)
            {
                return false;
            }
            if (right is null)
            {
                return false;
            }
            if (ReferenceEquals(left, right))
            {
                return false;
            }

            ushort lHVer = left.HVer ?? default(ushort);
            ushort lLVer = left.LVer ?? default(ushort);
            ushort lSubVer = left.SubVer ?? default(ushort);

            ushort rHVer = right.HVer ?? default(ushort);
            ushort rLVer = right.LVer ?? default(ushort);
            ushort rSubVer = right.SubVer ?? default(ushort);

            ulong lVal = ((ulong)lHVer << HVERSHIFT) | (uint)(lLVer << LVERSHIFT) | lSubVer;
            ulong rVal = ((ulong)rHVer << HVERSHIFT) | (uint)(rLVer << LVERSHIFT) | rSubVer;

            return lVal < rVal;
        }

        public static bool operator ==(VersionClass left, VersionClass right)
        {
            // The two-argument call resolves to the static object.Equals. It gives true for two
            // nulls and false when only one side is null, and otherwise uses the Equals override
            // above.
            return Equals(left, right);
        }

        public static bool operator !=(VersionClass left, VersionClass right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Only ==, !=, &gt; and &lt; are defined, so there are no &gt;= or &lt;= operators. Two
        /// versions that differ only in build are != yet neither &gt; nor &lt;.
        /// </summary>
        public static bool operator >(VersionClass left, VersionClass right)
        {
            return GreaterThan(left, right);
        }

        public static bool operator <(VersionClass left, VersionClass right)
        {
            return LessThan(left, right);
        }
    }
}
