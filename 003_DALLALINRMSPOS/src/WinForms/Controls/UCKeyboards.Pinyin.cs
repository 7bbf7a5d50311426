/*
 * Supports pinyin entry on the virtual keyboard: static tables hold candidate words,
 * PinyinNormalizer splits typed letters into syllables, and CommitPinyinText sends a chosen word
 * and resets the entry. SegmentPinyin scans the letters left to right. At an initial it takes the
 * longest final that initial allows. At a vowel it may take the last g, n or r back from the
 * previous syllable before matching a final that needs no initial. Each syllable is followed by an
 * apostrophe, so "xianan" becomes "xia'nan'". The dictionaries and lists are static, so every
 * instance of the control shares one copy.
 */
using System.Windows.Forms;
using js = System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// 虚拟键盘（windows Api获取手写）
    /// </summary>
    public partial class UCKeyboards : js.UserControl
    {
        static Dictionary<string, List<PinyinCandidate>> _pinyinDict = new Dictionary<string, List<PinyinCandidate>>();
        static List<string> _pinyinKeys = new List<string>();
        static Dictionary<string, List<string>> _pinyinFirstKeyDict = new();
        static Dictionary<string, Dictionary<int, List<PinyinCandidate>>> _pinyinExtraValues = new();
        /// <summary>
        /// Plain data holder for one candidate; each property only reads or writes its backing
        /// field.
        /// </summary>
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
        class PinyinNormalizer
        {
            /// <summary>
            /// Returns "" for null, empty or whitespace-only input. The loop index is also moved
            /// inside the body: forward past letters a syllable has consumed, and back by one when
            /// a consonant is released to the next syllable. Letters that start no syllable are
            /// written as one-letter segments.
            /// </summary>
            public static string SegmentPinyin(string letters)
            {
                if (string.IsNullOrWhiteSpace(letters)) { return ""; }

                string numsPinyinSegmentsString = string.Empty;

                for (int index = 0; index < letters.Length; index++)
                {
                    string text;
                    var letter = letters.ElementAt(index);
                    text = letter.ToString();

                    // The 20 initials in shenmu go here; every other character, vowels included,
                    // takes the else branch.
                    if (shenmu.Contains(text))
                    {
                        int syllableLength = 0;
                        int syllableStart = index;

                        #region  处理'z', 'c', 's'，判断是否存在h 这种i是否在zcs中存在h

                        // A following h joins z, c or s into zh, ch or sh and is consumed here. syllableStart
                        // still marks where the syllable started, so the substring below covers
                        // both letters.
                        if (SibilantInitials.Contains(text) && index + 1 < letters.Length && letters.ElementAt(index + 1) == 'h')
                        {
                            index++;
                            text += 'h';
                        }

                        #endregion

                        // GetFinals has a list for every initial that reaches this line, including
                        // zh, ch and sh. Sorting longest first makes the match greedy, so "bang"
                        // takes "ang" rather than "an" or "a".
                        var finals = GetFinals(text).ToList().OrderByDescending(a => a.Length).ToList();
                        // rest starts after the initial, or after the h for zh, ch and sh.
                        var rest = letters.Substring(index + 1);

                        foreach (var s in finals)
                        {
                            if (rest.StartsWith(s))
                            {
                                syllableLength += s.Length;
                                break;
                            }
                        }
                        // syllableLength becomes the final's length plus one for the initial letter; for zh,
                        // ch and sh the extra h is covered because index has already moved past it.
                        // Example: "zhang" gives syllableLength = 4, index = 1, and a substring length of 4 +
                        // 1 - 0 = 5.
                        if (syllableLength > 0)
                        {
                            syllableLength++;
                            if (letters.Length >= index + syllableLength)
                            {
                                numsPinyinSegmentsString = numsPinyinSegmentsString + letters.Substring(syllableStart, syllableLength + index - syllableStart).TrimEnd('\'') + '\'';
                                // Moves index to the last letter of the final, so the loop increment
                                // lands on the next syllable.
                                index += syllableLength - 1;
                            }
                        }
                        else
                        {
                            // No final follows, as for "b" in "bc", so the initial alone becomes
                            // the segment "b'".
                            numsPinyinSegmentsString = numsPinyinSegmentsString + text.TrimEnd('\'') + '\'';
                        }
                    }
                    else
                    {
                        try
                        {
                            // The apostrophe is dropped so the last letter of the previous segment
                            // can be checked.
                            numsPinyinSegmentsString = numsPinyinSegmentsString.TrimEnd('\'');

                            //  取得上一个拼音分割片段
                            if (numsPinyinSegmentsString.EndsWith('g') || numsPinyinSegmentsString.EndsWith('n') || numsPinyinSegmentsString.EndsWith('r'))
                            {
                                // When the previous syllable ends in g, n or r, that letter may
                                // start this vowel's syllable instead. It is given back only if
                                // what remains is still a valid syllable. For "xianan" the first
                                // pass yields "xian'"; at the second "a" this turns it into "xia'"
                                // and steps index back to the "n".
                                int lastMarkIndex = numsPinyinSegmentsString.LastIndexOf("'");
                                string rm_lastpinyinSegmentStrig_part;
                                string leadingLetters = string.Empty;

                                //  存在分割
                                if (lastMarkIndex != -1)
                                {
                                    // With a mark present, the part after it is the last syllable.
                                    // Its final letter, the candidate consonant, is removed unless
                                    // the syllable is one letter long, and leadingLetters keeps
                                    // its first two letters for the zh, ch, sh test.
                                    rm_lastpinyinSegmentStrig_part = numsPinyinSegmentsString.Substring(lastMarkIndex + 1);
                                    if (rm_lastpinyinSegmentStrig_part.Length > 1)
                                        rm_lastpinyinSegmentStrig_part = rm_lastpinyinSegmentStrig_part.Remove(rm_lastpinyinSegmentStrig_part.Length - 1, 1);
                                    leadingLetters = rm_lastpinyinSegmentStrig_part.Length >= 2 ? rm_lastpinyinSegmentStrig_part.Substring(0, 2) : rm_lastpinyinSegmentStrig_part;
                                }
                                //  只有一个字母
                                else if (numsPinyinSegmentsString.Length == 1)
                                {
                                    // The whole string is one of g, n or r. No finals list
                                    // contains an empty string, so the checks below never release
                                    // it.
                                    rm_lastpinyinSegmentStrig_part = numsPinyinSegmentsString;
                                    leadingLetters = rm_lastpinyinSegmentStrig_part;
                                }
                                else
                                {
                                    // With one syllable and no mark, the part is the whole string
                                    // less its last letter; for "xian" this gives "xia" and
                                    // leadingLetters "xi".
                                    rm_lastpinyinSegmentStrig_part = numsPinyinSegmentsString;
                                    rm_lastpinyinSegmentStrig_part = rm_lastpinyinSegmentStrig_part.Remove(rm_lastpinyinSegmentStrig_part.Length - 1, 1);
                                    leadingLetters = rm_lastpinyinSegmentStrig_part.Length >= 2 ? rm_lastpinyinSegmentStrig_part.Substring(0, 2) : rm_lastpinyinSegmentStrig_part;
                                }

                                if (leadingLetters == "zh" || leadingLetters == "ch" || leadingLetters == "sh")
                                {
                                    // After a two-letter initial, the remainder must be one of its
                                    // finals. For "zhan" followed by a vowel the remainder is "a",
                                    // which is in FinalsZ, so the n is released.
                                    if (GetFinals(leadingLetters).ToList().Contains(rm_lastpinyinSegmentStrig_part.Substring(2)))
                                    {
                                        // Removes the consonant from the end of the previous
                                        // segment and closes that segment with an apostrophe.
                                        numsPinyinSegmentsString = numsPinyinSegmentsString.Remove(numsPinyinSegmentsString.Length - 1, 1).TrimEnd('\'') + '\'';
                                        // index now points at the released consonant, which the
                                        // zero-initial lookup below uses as the start of the new
                                        // syllable.
                                        index--;
                                    }
                                }
                                else
                                {
                                    // For other syllables the first letter is treated as the
                                    // initial. A syllable starting with a vowel, such as "an", has
                                    // no finals list; GetFinals returns null and the
                                    // null-conditional test keeps the syllable whole.
                                    letter = rm_lastpinyinSegmentStrig_part.ElementAt(0);
                                    if (GetFinals(letter.ToString())?.Contains(rm_lastpinyinSegmentStrig_part.Substring(1)) == true)
                                    {
                                        numsPinyinSegmentsString = numsPinyinSegmentsString.Remove(numsPinyinSegmentsString.Length - 1, 1).TrimEnd('\'') + '\'';
                                        index--;
                                    }
                                }
                            }

                            // A syllable that keeps its last letter gets its apostrophe back, so
                            // "ang" then "e" gives "ang'e'".
                            if (numsPinyinSegmentsString.Length > 0 && !numsPinyinSegmentsString.EndsWith('\''))
                                numsPinyinSegmentsString += '\'';

                            // Matches a zero-initial final in the text after index. Continuing the
                            // example, index = 3 and the rest is "an", so syllableLength = 2 + 1. The
                            // substring from index 3 of length 3 appends "nan'", giving
                            // "xia'nan'".
                            int syllableLength = 0;
                            int syllableStart = index;
                            // Longest first again, so "eng" is preferred over "en" and "e".
                            var finals = ZeroInitialFinals.ToList().OrderByDescending(a => a.Length).ToList();
                            // offset is 1 only when a consonant was released. index then points at
                            // that consonant rather than at the vowel in text, so the match starts
                            // one letter later and the consonant is counted into the syllable.
                            int offset = letters.ElementAt(index).ToString() == text ? 0 : 1;
                            var rest = letters.Substring(index + offset);
                            foreach (var s in finals)
                            {
                                if (rest.StartsWith(s))
                                {
                                    syllableLength += s.Length;
                                    break;
                                }
                            }
                            if (syllableLength > 0)
                            {
                                syllableLength += offset;
                                if (letters.Length >= index + syllableLength)
                                {
                                    numsPinyinSegmentsString = numsPinyinSegmentsString + letters.Substring(syllableStart, syllableLength + index - syllableStart).TrimEnd('\'') + '\'';
                                    // index ends on the last letter of the final, so the loop
                                    // increment moves to the next syllable; in the example it goes
                                    // from 3 to 5.
                                    index += syllableLength - 1;
                                }
                            }
                            else
                            {
                                // With no zero-initial final, as for a lone "i", the letter
                                // becomes its own segment.
                                numsPinyinSegmentsString = numsPinyinSegmentsString + text + '\'';
                            }
                            continue;
                        }
                        catch
                        {
                            // Any exception raised in this branch stops the scan, and the segments
                            // built so far are returned.
                            break;
                        }
                    }
                }

                return numsPinyinSegmentsString;
            }

            /// <summary>
            /// Maps an initial to the finals it can take. Some initials share one list: n and l; g,
            /// k and h; j, q and x; and each of z, c and s with zh, ch and sh. Any other string,
            /// including a vowel, returns null.
            /// </summary>
            private static string[] GetFinals(string initial)
            {
                string[] finals = null;
                switch (initial)
                {
                    case "b":
                        finals = FinalsB;
                        break;
                    case "p":
                        finals = FinalsP;
                        break;
                    case "m":
                        finals = FinalsM;
                        break;
                    case "f":
                        finals = FinalsF;
                        break;
                    case "d":
                        finals = FinalsD;
                        break;
                    case "t":
                        finals = FinalsT;
                        break;
                    case "n":
                    case "l":
                        finals = FinalsNL;
                        break;
                    case "g":
                    case "k":
                    case "h":
                        finals = FinalsGKH;
                        break;
                    case "j":
                    case "q":
                    case "x":
                        finals = FinalsJQX;
                        break;
                    case "zh":
                    case "z":
                        finals = FinalsZ;
                        break;
                    case "ch":
                    case "c":
                        finals = FinalsC;
                        break;
                    case "sh":
                    case "s":
                        finals = FinalsS;
                        break;
                    case "r":
                        finals = FinalsR;
                        break;
                    case "y":
                        finals = FinalsY;
                        break;
                    case "w":
                        finals = FinalsW;
                        break;
                }

                return finals;
            }
            /// <summary>
            /// The 20 single letters treated as initials, including y and w; SegmentPinyin uses
            /// this array to choose its branch.
            /// </summary>
            public static string[] shenmu = "bpmfdtnlgkhjqxzcsywr".ToCharArray().Select(text => text.ToString()).ToArray();
            public static string[] SibilantInitials = "zcs".ToCharArray().Select((char a) => a.ToString()).ToArray();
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
            /// Finals that form a syllable without an initial; they are tried only in the vowel
            /// branch.
            /// </summary>
            public static string[] ZeroInitialFinals = "a o e ai ao ou ei er an ang en eng".Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// Sends the chosen text to the focused field, then clears the typed pinyin, its label and
        /// the candidate list so the next input starts fresh. text must not be null.
        /// </summary>
        private void CommitPinyinText(object text)
        {
            DALLALIN.RMS.POS.Cores.WindowsKeyboardManager.SendTextToInput(text.ToString());
            _inputPinyin.Clear();
            lblPinyin.Text = string.Empty;
            pyWords.DataSource = new List<string>();
        }
    }
}
