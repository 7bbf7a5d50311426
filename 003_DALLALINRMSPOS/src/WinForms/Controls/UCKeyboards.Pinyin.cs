using System.Windows.Forms;
using js = System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// 虚拟键盘（windows Api获取手写）
    /// </summary>
    public partial class UCKeyboards : js.UserControl
    {
        /// <summary>
        /// These lookup tables are static, so every keyboard instance shares one copy.
        /// </summary>
        static Dictionary<string, List<PinyinCandidate>> _pinyinDict = new Dictionary<string, List<PinyinCandidate>>();
        static List<string> _pinyinKeys = new List<string>();
        static Dictionary<string, List<string>> _pinyinFirstKeyDict = new();
        static Dictionary<string, Dictionary<int, List<PinyinCandidate>>> _pinyinExtraValues = new();
        class PinyinCandidate
        {
            string word;
            int frequency;
            int groupId;
            string pinyin;

            public string Word { get => word; set => word = value; }
            public int Frequency { get => frequency; set => frequency = value; }
            public int GroupId { get => groupId; set => groupId = value; }
            public string Pinyin { get => pinyin; set => pinyin = value; }
        }
        /// <summary>
        /// Splits a run of typed letters into pinyin syllables. Each syllable in the result is
        /// followed by an apostrophe, the last one included, so "xiang" gives "xiang'".
        /// </summary>
        class PinyinNormalizer
        {
            /// <summary>
            /// Greedy: each initial takes the longest final that fits, and a following vowel may
            /// take back a trailing g, n or r from the syllable before it. Null, empty or
            /// whitespace input gives an empty string.
            /// </summary>
            public static string SegmentPinyin(string A_0)
            {
                if (string.IsNullOrWhiteSpace(A_0)) { return ""; }

                string numsPinyinSegmentsString = string.Empty;

                for (int A_1 = 0; A_1 < A_0.Length; A_1++)
                {
                    string text;
                    var B = A_0.ElementAt(A_1);
                    text = B.ToString();

                    // Only consonant initials lead this branch; a, e, i, o, u, v and any other
                    // character go to the else branch.
                    if (shenmu.Contains(text))
                    {
                        int num2 = 0;
                        int n2 = A_1;

                        #region  处理'z', 'c', 's'，判断是否存在h 这种i是否在zcs中存在h

                        // A following h joins z, c or s into zh, ch or sh and is consumed here. n2
                        // still marks where the syllable started, so the substring below covers
                        // both letters.
                        if (SibilantInitials.Contains(text) && A_1 + 1 < A_0.Length && A_0.ElementAt(A_1 + 1) == 'h')
                        {
                            A_1++;
                            text += 'h';
                        }

                        #endregion

                        // Longest finals are tried first, so "xiang" takes "iang" rather than "ia"
                        // or "i".
                        var list2 = GetFinals(text).ToList().OrderByDescending(a => a.Length).ToList();
                        var str = A_0.Substring(A_1 + 1);

                        foreach (var s in list2)
                        {
                            if (str.StartsWith(s))
                            {
                                num2 += s.Length;
                                break;
                            }
                        }
                        // num2 becomes the final's length plus one for the initial letter; for zh,
                        // ch and sh the extra h is covered because A_1 has already moved past it.
                        // Example: "zhang" gives num2 = 4, A_1 = 1, and a substring length of 4 +
                        // 1 - 0 = 5.
                        if (num2 > 0)
                        {
                            num2++;
                            if (A_0.Length >= A_1 + num2)
                            {
                                numsPinyinSegmentsString = numsPinyinSegmentsString + A_0.Substring(n2, num2 + A_1 - n2).TrimEnd('\'') + '\'';
                                // Moves A_1 to the last letter of the final, so the loop increment
                                // lands on the next syllable.
                                A_1 += num2 - 1;
                            }
                        }
                        else
                        {
                            // An initial with no matching final stays as its own segment, so a
                            // lone "n" becomes "n'".
                            numsPinyinSegmentsString = numsPinyinSegmentsString + text.TrimEnd('\'') + '\'';
                        }
                    }
                    else
                    {
                        // An exception anywhere in this branch ends the loop, and the segments
                        // built so far are returned as they are.
                        try
                        {
                            // The trailing apostrophe is dropped so the previous syllable's last
                            // letter can be inspected and, if needed, removed.
                            numsPinyinSegmentsString = numsPinyinSegmentsString.TrimEnd('\'');

                            //  取得上一个拼音分割片段
                            if (numsPinyinSegmentsString.EndsWith('g') || numsPinyinSegmentsString.EndsWith('n') || numsPinyinSegmentsString.EndsWith('r'))
                            {
                                // When the previous syllable ends in g, n or r, that letter may
                                // start this vowel's syllable instead. It is given back only if
                                // what remains is still a valid syllable. For "xianan" the first
                                // pass yields "xian'"; at the second "a" this turns it into "xia'"
                                // and steps A_1 back to the "n".
                                int lastMarkIndex = numsPinyinSegmentsString.LastIndexOf("'");
                                string rm_lastpinyinSegmentStrig_part;
                                string text2 = string.Empty;

                                //  存在分割
                                if (lastMarkIndex != -1)
                                {
                                    rm_lastpinyinSegmentStrig_part = numsPinyinSegmentsString.Substring(lastMarkIndex + 1);
                                    if (rm_lastpinyinSegmentStrig_part.Length > 1)
                                        rm_lastpinyinSegmentStrig_part = rm_lastpinyinSegmentStrig_part.Remove(rm_lastpinyinSegmentStrig_part.Length - 1, 1);
                                    text2 = rm_lastpinyinSegmentStrig_part.Length >= 2 ? rm_lastpinyinSegmentStrig_part.Substring(0, 2) : rm_lastpinyinSegmentStrig_part;
                                }
                                //  只有一个字母
                                else if (numsPinyinSegmentsString.Length == 1)
                                {
                                    rm_lastpinyinSegmentStrig_part = numsPinyinSegmentsString;
                                    text2 = rm_lastpinyinSegmentStrig_part;
                                }
                                else
                                {
                                    rm_lastpinyinSegmentStrig_part = numsPinyinSegmentsString;
                                    rm_lastpinyinSegmentStrig_part = rm_lastpinyinSegmentStrig_part.Remove(rm_lastpinyinSegmentStrig_part.Length - 1, 1);
                                    text2 = rm_lastpinyinSegmentStrig_part.Length >= 2 ? rm_lastpinyinSegmentStrig_part.Substring(0, 2) : rm_lastpinyinSegmentStrig_part;
                                }

                                // zh, ch and sh are two letters long, so the remaining final is
                                // checked from index 2; other initials are checked from index 1.
                                if (text2 == "zh" || text2 == "ch" || text2 == "sh")
                                {
                                    if (GetFinals(text2).ToList().Contains(rm_lastpinyinSegmentStrig_part.Substring(2)))
                                    {
                                        numsPinyinSegmentsString = numsPinyinSegmentsString.Remove(numsPinyinSegmentsString.Length - 1, 1).TrimEnd('\'') + '\'';
                                        // A_1 now points at the released consonant, which the
                                        // zero-initial lookup below uses as the start of the new
                                        // syllable.
                                        A_1--;
                                    }
                                }
                                else
                                {
                                    B = rm_lastpinyinSegmentStrig_part.ElementAt(0);
                                    if (GetFinals(B.ToString())?.Contains(rm_lastpinyinSegmentStrig_part.Substring(1)) == true)
                                    {
                                        numsPinyinSegmentsString = numsPinyinSegmentsString.Remove(numsPinyinSegmentsString.Length - 1, 1).TrimEnd('\'') + '\'';
                                        A_1--;
                                    }
                                }
                            }

                            // A syllable that keeps its last letter gets its apostrophe back, so
                            // "ang" then "e" gives "ang'e'".
                            if (numsPinyinSegmentsString.Length > 0 && !numsPinyinSegmentsString.EndsWith('\''))
                                numsPinyinSegmentsString += '\'';

                            // Matches a zero-initial final in the text after A_1. Continuing the
                            // example, A_1 = 3 and the rest is "an", so num2 = 2 + 1. The
                            // substring from index 3 of length 3 appends "nan'", giving
                            // "xia'nan'".
                            int num2 = 0;
                            int n3 = A_1;
                            var list3 = ZeroInitialFinals.ToList().OrderByDescending(a => a.Length).ToList();
                            int offset = A_0.ElementAt(A_1).ToString() == text ? 0 : 1;
                            var str2 = A_0.Substring(A_1 + offset);
                            foreach (var s in list3)
                            {
                                if (str2.StartsWith(s))
                                {
                                    num2 += s.Length;
                                    break;
                                }
                            }
                            if (num2 > 0)
                            {
                                num2 += offset;
                                if (A_0.Length >= A_1 + num2)
                                {
                                    numsPinyinSegmentsString = numsPinyinSegmentsString + A_0.Substring(n3, num2 + A_1 - n3).TrimEnd('\'') + '\'';
                                    A_1 += num2 - 1;
                                }
                            }
                            else
                            {
                                numsPinyinSegmentsString = numsPinyinSegmentsString + text + '\'';
                            }
                            continue;
                        }
                        catch
                        {
                            break;
                        }
                    }
                }

                return numsPinyinSegmentsString;
            }

            /// <summary>
            /// Returns the finals allowed after an initial; zh, ch and sh share the lists of z, c
            /// and s. Anything not listed returns null.
            /// </summary>
            private static string[] GetFinals(string A_0)
            {
                string[] array = null;
                switch (A_0)
                {
                    case "b":
                        array = FinalsB;
                        break;
                    case "p":
                        array = FinalsP;
                        break;
                    case "m":
                        array = FinalsM;
                        break;
                    case "f":
                        array = FinalsF;
                        break;
                    case "d":
                        array = FinalsD;
                        break;
                    case "t":
                        array = FinalsT;
                        break;
                    case "n":
                    case "l":
                        array = FinalsNL;
                        break;
                    case "g":
                    case "k":
                    case "h":
                        array = FinalsGKH;
                        break;
                    case "j":
                    case "q":
                    case "x":
                        array = FinalsJQX;
                        break;
                    case "zh":
                    case "z":
                        array = FinalsZ;
                        break;
                    case "ch":
                    case "c":
                        array = FinalsC;
                        break;
                    case "sh":
                    case "s":
                        array = FinalsS;
                        break;
                    case "r":
                        array = FinalsR;
                        break;
                    case "y":
                        array = FinalsY;
                        break;
                    case "w":
                        array = FinalsW;
                        break;
                }

                return array;
            }
            /// <summary>
            /// Initials that open the first branch of SegmentPinyin; y and w are treated as
            /// initials too.
            /// </summary>
            public static string[] shenmu = ((IEnumerable<char>)"bpmfdtnlgkhjqxzcsywr".ToCharArray()).Select(text => text.ToString()).ToArray();
            public static string[] SibilantInitials = ((IEnumerable<char>)"zcs".ToCharArray()).Select((char a) => a.ToString()).ToArray();
            static string[] FinalsB = "a o ai ei ao an en ang eng i ie iao ian in ing u".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsP = "a o ai ei ao ou an en ang eng i ie iao ian in ing u".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsM = "a e o ai ei ao an en ang eng i ie iao iu ian in ing u".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsF = "a o ei ou an en ang eng u".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsD = "a o ai ei ao ou an en ang eng i ia ie iao ian iu ian ing u uo ui uan un ong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsT = "a e ai ei ao ou an ang eng i ie iao ian ing u uo ui uan un ong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsNL = "a e o ai ei ao ou an en ang eng i ia ie iao ian iu ian in ing u uo ui uan un ong v ve".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsGKH = "a e ai ei ao ou an en ang eng u ua uo uai ui uan un uang ong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsJQX = "i ia ie iao iu ian in iang ing v u ue ve van uan un vn iong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsZ = "a e i ai ei ao ou an en ang eng u ua uo uai ui uan un uang ong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsC = "a e i ai ao ou an en ang eng u ua uo uai ui uan un uang ong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsS = "a e i ai ei ao ou an en ang eng u ua uo uai ui uan un uang ong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsR = "e i ao ou an en ang eng u ua uo ui uan un uang ong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsY = "a e i o ao ou an in ang ing u ue uan un ong".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            static string[] FinalsW = "a o ai ei an en ang eng u".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            /// <summary>
            /// Finals that can form a syllable with no initial, used when a vowel follows a
            /// released g, n or r.
            /// </summary>
            public static string[] ZeroInitialFinals = "a o e ai ao ou ei er an ang en eng".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// Sends the chosen text to the focused field, then clears the typed pinyin, its label and
        /// the candidate list so the next input starts fresh. A_0 must not be null.
        /// </summary>
        private void CommitPinyinText(object A_0)
        {
            DALLALIN.RMS.POS.Cores.WindowsKeyboardManager.SendTextToInput(A_0.ToString());
            _inputPinyin.Clear();
            lblPinyin.Text = string.Empty;
            pyWords.DataSource = new List<string>();
        }
    }
}
