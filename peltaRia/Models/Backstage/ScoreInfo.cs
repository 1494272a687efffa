/*
 * Turns answer data for one scoring record into display labels. A ScoreInfo holds one named item's
 * raw and standard values and its scores. Its Name picks which table of lower-case answer codes
 * GetValue uses to turn a raw code into a label, and anything unmatched gives the empty string.
 * The other three methods ignore the Name property and take the item name as an argument. Two of
 * them build comma-separated lists from twenty true/false fields per Identity item, one from a
 * typed view model and one from a JObject keyed by the same field names, and GetZhiKangValue picks
 * a label from a pair of flags in Part4. None of the methods change the object's state.
 */
using System;
using Newtonsoft.Json.Linq;
using peltaRia.Models;
using BatchService.Framework.Utility;


namespace peltaRia.Models.Backstage
{
    /// <summary>
    /// Plain data holder with lookup methods. Each method returns a string and falls back to "" for
    /// an unknown item name or answer code rather than failing.
    /// </summary>
    public class ScoreInfo
    {
        /// <summary>
        /// Leaves Name null, so GetValue returns "" for any input until Name is set, because null
        /// equals none of the branch names.
        /// </summary>
        public ScoreInfo() { }
        /// <summary>
        /// The name must exactly match one of GetValue's branch names, such as "ABO1" or
        /// "Patient2Y", including case, for that method to produce a label.
        /// </summary>
        public ScoreInfo(string name) { this.Name = name; }

        /// <summary>
        /// Raw answer code that the parameterless GetValue converts. It may use any case and have
        /// surrounding spaces, because the lookup trims and lower-cases it.
        /// </summary>
        public string RealValue { get; set; }
        /// <summary>
        /// Holds a string set by callers; no method in this class reads or writes it.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Score and RealScore are stored as given, with no range check, and nothing in this class
        /// computes either of them from the values.
        /// </summary>
        public double Score { get; set; }
        public double RealScore { get; set; }
        /// <summary>
        /// Stored as free text; nothing in this class parses it.
        /// </summary>
        public string Coordinate { get; set; }

        /// <summary>
        /// The parameterless GetValue does not read this. Passing StandValue to GetValue(string)
        /// converts it with the same tables used for RealValue.
        /// </summary>
        public string StandValue { get; set; }
        /// <summary>
        /// Selects the lookup table in GetValue. It is compared with ==, which is ordinal and
        /// case-sensitive, so "abo1" selects no table and yields "".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Shorthand for GetValue(RealValue). The result depends on both RealValue and Name as they
        /// are at the moment of the call.
        /// </summary>
        public string GetValue()
        {
            return GetValue(RealValue);
        }

        /// <summary>
        /// Maps one answer code to a label in two steps: it first picks a branch by Name, then
        /// compares the trimmed, lower-cased code against that branch's codes, and the first equal
        /// code sets the result. A branch accepts only its own codes, so "cb7_right111" gives "A"
        /// when Name is "ABO1" but "" when Name is "ABO2". An unknown Name, an unknown code and
        /// empty input all return "".
        /// </summary>
        public string GetValue(string value)
        {
            // Default when no branch or code matches, so the result cannot tell an unknown code
            // apart from an unknown Name.
            string result = "";
            // Null or whitespace becomes "", so the Trim and ToLower calls below never run on
            // null. An empty value then matches no code and the method returns "".
            if (string.IsNullOrWhiteSpace(value))
            {
                value = "";
            }
            // ABO1, ABO2 and ABO3 share the same six labels in the same order and differ only in
            // the first digit after "cb7_right" (1, 2 or 3). A code from one numbered set is
            // therefore rejected by the others.
            if (Name == "ABO1")
            {
                // The input is trimmed and lower-cased before each comparison, so " CB7_RIGHT111 "
                // matches as well as "cb7_right111". Every literal must stay lower-case, because
                // an upper-case literal could never equal the lower-cased input.
                if (value.Trim().ToLower() == "cb7_right111")
                {
                    result = "A";
                }
                else if (value.Trim().ToLower() == "cb7_right112")
                {
                    result = "B";
                }
                else if (value.Trim().ToLower() == "cb7_right113")
                {
                    result = "O";
                }
                else if (value.Trim().ToLower() == "cb7_right114")
                {
                    result = "AB";
                }
                else if (value.Trim().ToLower() == "cb7_right115")
                {
                    result = "亚型";
                }
                else if (value.Trim().ToLower() == "cb7_right116")
                {
                    // "未检测" is returned as a real label, not as "", so a caller can tell this
                    // answer apart from an unmatched code.
                    result = "未检测";
                }
            }
            else if (Name == "RH1")
            {
                // The RH branches test the code ending in 5 before those ending in 3 and 4. Each
                // test is exact equality, so the order of the tests does not change the result.
                if (value.Trim().ToLower() == "cb7_right121")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb7_right122")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb7_right125")
                {
                    result = "D变异型";
                }
                else if (value.Trim().ToLower() == "cb7_right123")
                {
                    // The RH branches return the literal text "UI", the same text that ends the
                    // Identity label lists below.
                    result = "UI";
                }
                else if (value.Trim().ToLower() == "cb7_right124")
                {
                    result = "未检测";
                }
            }
            else if (Name == "ABO2")
            {
                // Same labels as ABO1, for codes cb7_right211 to cb7_right216.
                if (value.Trim().ToLower() == "cb7_right211")
                {
                    result = "A";
                }
                else if (value.Trim().ToLower() == "cb7_right212")
                {
                    result = "B";
                }
                else if (value.Trim().ToLower() == "cb7_right213")
                {
                    result = "O";
                }
                else if (value.Trim().ToLower() == "cb7_right214")
                {
                    result = "AB";
                }
                else if (value.Trim().ToLower() == "cb7_right215")
                {
                    result = "亚型";
                }
                else if (value.Trim().ToLower() == "cb7_right216")
                {
                    result = "未检测";
                }
            }
            else if (Name == "RH2")
            {
                // Mirrors RH1, with codes cb7_right221 to cb7_right225 in the same test order.
                if (value.Trim().ToLower() == "cb7_right221")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb7_right222")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb7_right225")
                {
                    result = "D变异型";
                }
                else if (value.Trim().ToLower() == "cb7_right223")
                {
                    result = "UI";
                }
                else if (value.Trim().ToLower() == "cb7_right224")
                {
                    result = "未检测";
                }
            }
            else if (Name == "ABO3")
            {
                // Same labels as ABO1, for codes cb7_right311 to cb7_right316.
                if (value.Trim().ToLower() == "cb7_right311")
                {
                    result = "A";
                }
                else if (value.Trim().ToLower() == "cb7_right312")
                {
                    result = "B";
                }
                else if (value.Trim().ToLower() == "cb7_right313")
                {
                    result = "O";
                }
                else if (value.Trim().ToLower() == "cb7_right314")
                {
                    result = "AB";
                }
                else if (value.Trim().ToLower() == "cb7_right315")
                {
                    result = "亚型";
                }
                else if (value.Trim().ToLower() == "cb7_right316")
                {
                    result = "未检测";
                }
            }
            else if (Name == "RH3")
            {
                // Mirrors RH1, with codes cb7_right321 to cb7_right325.
                if (value.Trim().ToLower() == "cb7_right321")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb7_right322")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb7_right325")
                {
                    result = "D变异型";
                }
                else if (value.Trim().ToLower() == "cb7_right323")
                {
                    result = "UI";
                }
                else if (value.Trim().ToLower() == "cb7_right324")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Filter1")
            {
                // Each Filter branch accepts three codes of the form cb10_N15, cb10_N25 and
                // cb10_N35, where N is the item's number. For Filter1, " cb10_125 " gives "阳性",
                // while "cb10_215" gives "" because it belongs to Filter2.
                if (value.Trim().ToLower() == "cb10_115")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb10_125")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb10_135")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Filter2")
            {
                if (value.Trim().ToLower() == "cb10_215")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb10_225")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb10_235")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Filter3")
            {
                if (value.Trim().ToLower() == "cb10_315")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb10_325")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb10_335")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient1X")
            {
                // The nine Patient branches use cb8_ codes whose first digit matches the number in
                // Name and whose last digit maps X, Y and Z to 1, 2 and 3. The middle digit 4, 5
                // or 6 selects "阴性", "阳性" or "未检测". For example, Patient2Y accepts cb8_242,
                // cb8_252 and cb8_262.
                if (value.Trim().ToLower() == "cb8_141")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_151")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_161")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient1Y")
            {
                if (value.Trim().ToLower() == "cb8_142")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_152")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_162")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient1Z")
            {
                if (value.Trim().ToLower() == "cb8_143")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_153")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_163")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient2X")
            {
                if (value.Trim().ToLower() == "cb8_241")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_251")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_261")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient2Y")
            {
                if (value.Trim().ToLower() == "cb8_242")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_252")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_262")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient2Z")
            {
                if (value.Trim().ToLower() == "cb8_243")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_253")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_263")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient3X")
            {
                // Patient3X follows the same pattern with first digit 3: cb8_341, cb8_351 and
                // cb8_361.
                if (value.Trim().ToLower() == "cb8_341")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_351")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_361")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient3Y")
            {
                if (value.Trim().ToLower() == "cb8_342")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_352")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_362")
                {
                    result = "未检测";
                }
            }
            else if (Name == "Patient3Z")
            {
                if (value.Trim().ToLower() == "cb8_343")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb8_353")
                {
                    result = "阳性";
                }
                else if (value.Trim().ToLower() == "cb8_363")
                {
                    // Patient3Z ends the Patient group; any other code falls through to "".
                    result = "未检测";
                }
            }
            else if (Name == "ZhiKang1")
            {
                // The ZhiKang branches have only two codes each and no "未检测" entry. Here one
                // chosen code becomes a label, whereas GetZhiKangValue reads the same names as two
                // separate flag fields.
                if (value.Trim().ToLower() == "cb9_14")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb9_15")
                {
                    result = "阳性";
                }
            }
            else if (Name == "ZhiKang2")
            {
                if (value.Trim().ToLower() == "cb9_24")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb9_25")
                {
                    result = "阳性";
                }
            }
            else if (Name == "ZhiKang3")
            {
                if (value.Trim().ToLower() == "cb9_34")
                {
                    result = "阴性";
                }
                else if (value.Trim().ToLower() == "cb9_35")
                {
                    result = "阳性";
                }
            }
            // Reached for every input, since no branch throws; an unmatched Name or code ends here
            // with "".
            return result;
        }

        /// <summary>
        /// Builds a comma-separated list of the labels whose flags read exactly "True" for one of
        /// the three Identity items. The name argument picks the item, not the Name property.
        /// Labels always come out in the fixed order D, C, c, E, e, M, N, S, s, Mur, P1, K, Lea,
        /// Leb, Fya, Fyb, Jka, Jkb, Dia, UI. answerInfo must be non-null whenever name is one of
        /// the three Identity names, because its properties are read directly.
        /// </summary>
        public string GetIdentityValue(string name, AnswerInfoViewModel.Part5Class answerInfo)
        {
            // Stays "" both when name is not one of the three Identity names and when no flag is
            // set; the two cases give the same result.
            string result = "";
            // These are separate ifs, not else-if, but the names are distinct, so at most one
            // block runs and each block starts from an empty result.
            if (name == "Identity1")
            {
                // A flag counts only when the string returned by TryParseToString equals
                // bool.TrueString ("True") under ordinal, case-sensitive ==. A result of "true"
                // would not count here, unlike in GetZhiKangValue, which lower-cases both sides.
                if (answerInfo.CB12_111.TryParseToString() == bool.TrueString)
                {
                    result += "D,";
                }
                if (answerInfo.CB12_112.TryParseToString() == bool.TrueString)
                {
                    result += "C,";
                }
                if (answerInfo.CB12_113.TryParseToString() == bool.TrueString)
                {
                    result += "c,";
                }
                if (answerInfo.CB12_114.TryParseToString() == bool.TrueString)
                {
                    result += "E,";
                }
                if (answerInfo.CB12_115.TryParseToString() == bool.TrueString)
                {
                    result += "e,";
                }
                if (answerInfo.CB12_116.TryParseToString() == bool.TrueString)
                {
                    result += "M,";
                }
                if (answerInfo.CB12_117.TryParseToString() == bool.TrueString)
                {
                    result += "N,";
                }
                if (answerInfo.CB12_118.TryParseToString() == bool.TrueString)
                {
                    result += "S,";
                }
                if (answerInfo.CB12_119.TryParseToString() == bool.TrueString)
                {
                    result += "s,";
                }
                if (answerInfo.CB12_1110.TryParseToString() == bool.TrueString)
                {
                    result += "Mur,";
                }
                if (answerInfo.CB12_1111.TryParseToString() == bool.TrueString)
                {
                    result += "P1,";
                }
                if (answerInfo.CB12_1112.TryParseToString() == bool.TrueString)
                {
                    result += "K,";
                }
                if (answerInfo.CB12_1113.TryParseToString() == bool.TrueString)
                {
                    result += "Lea,";
                }
                if (answerInfo.CB12_1114.TryParseToString() == bool.TrueString)
                {
                    result += "Leb,";
                }
                if (answerInfo.CB12_1115.TryParseToString() == bool.TrueString)
                {
                    result += "Fya,";
                }
                if (answerInfo.CB12_1116.TryParseToString() == bool.TrueString)
                {
                    result += "Fyb,";
                }
                if (answerInfo.CB12_1117.TryParseToString() == bool.TrueString)
                {
                    result += "Jka,";
                }
                if (answerInfo.CB12_1118.TryParseToString() == bool.TrueString)
                {
                    result += "Jkb,";
                }
                if (answerInfo.CB12_1119.TryParseToString() == bool.TrueString)
                {
                    result += "Dia,";
                }
                if (answerInfo.CB12_1120.TryParseToString() == bool.TrueString)
                {
                    result += "UI,";
                }
                // Each label is appended with a trailing comma, so when anything was added the
                // last character is that comma. With D and E set, "D,E," becomes "D,E".
                if (result.Length > 0)
                {
                    // The length check protects Substring: on "" the length would be -1 and
                    // Substring would throw ArgumentOutOfRangeException.
                    result = result.Substring(0, result.Length - 1);
                }
            }
            // Identity2 reads the CB12_22 fields, with the same label order and trailing-comma
            // removal as Identity1.
            if (name == "Identity2")
            {
                if (answerInfo.CB12_221.TryParseToString() == bool.TrueString)
                {
                    result += "D,";
                }
                if (answerInfo.CB12_222.TryParseToString() == bool.TrueString)
                {
                    result += "C,";
                }
                if (answerInfo.CB12_223.TryParseToString() == bool.TrueString)
                {
                    result += "c,";
                }
                if (answerInfo.CB12_224.TryParseToString() == bool.TrueString)
                {
                    result += "E,";
                }
                if (answerInfo.CB12_225.TryParseToString() == bool.TrueString)
                {
                    result += "e,";
                }
                if (answerInfo.CB12_226.TryParseToString() == bool.TrueString)
                {
                    result += "M,";
                }
                if (answerInfo.CB12_227.TryParseToString() == bool.TrueString)
                {
                    result += "N,";
                }
                if (answerInfo.CB12_228.TryParseToString() == bool.TrueString)
                {
                    result += "S,";
                }
                if (answerInfo.CB12_229.TryParseToString() == bool.TrueString)
                {
                    result += "s,";
                }
                if (answerInfo.CB12_2210.TryParseToString() == bool.TrueString)
                {
                    result += "Mur,";
                }
                if (answerInfo.CB12_2211.TryParseToString() == bool.TrueString)
                {
                    result += "P1,";
                }
                if (answerInfo.CB12_2212.TryParseToString() == bool.TrueString)
                {
                    result += "K,";
                }
                if (answerInfo.CB12_2213.TryParseToString() == bool.TrueString)
                {
                    result += "Lea,";
                }
                if (answerInfo.CB12_2214.TryParseToString() == bool.TrueString)
                {
                    result += "Leb,";
                }
                if (answerInfo.CB12_2215.TryParseToString() == bool.TrueString)
                {
                    result += "Fya,";
                }
                if (answerInfo.CB12_2216.TryParseToString() == bool.TrueString)
                {
                    result += "Fyb,";
                }
                if (answerInfo.CB12_2217.TryParseToString() == bool.TrueString)
                {
                    result += "Jka,";
                }
                if (answerInfo.CB12_2218.TryParseToString() == bool.TrueString)
                {
                    result += "Jkb,";
                }
                if (answerInfo.CB12_2219.TryParseToString() == bool.TrueString)
                {
                    result += "Dia,";
                }
                if (answerInfo.CB12_2220.TryParseToString() == bool.TrueString)
                {
                    result += "UI,";
                }

                if (result.Length > 0)
                {
                    result = result.Substring(0, result.Length - 1);
                }
            }
            // Identity3 reads CB12_331 to CB12_3320. The item digit appears twice after "CB12_"
            // (11, 22 or 33), followed by the flag number 1 to 20, so CB12_3312 is flag 12 of
            // Identity3 and adds "K".
            if (name == "Identity3")
            {
                if (answerInfo.CB12_331.TryParseToString() == bool.TrueString)
                {
                    result += "D,";
                }
                if (answerInfo.CB12_332.TryParseToString() == bool.TrueString)
                {
                    result += "C,";
                }
                if (answerInfo.CB12_333.TryParseToString() == bool.TrueString)
                {
                    result += "c,";
                }
                if (answerInfo.CB12_334.TryParseToString() == bool.TrueString)
                {
                    result += "E,";
                }
                if (answerInfo.CB12_335.TryParseToString() == bool.TrueString)
                {
                    result += "e,";
                }
                if (answerInfo.CB12_336.TryParseToString() == bool.TrueString)
                {
                    result += "M,";
                }
                if (answerInfo.CB12_337.TryParseToString() == bool.TrueString)
                {
                    result += "N,";
                }
                if (answerInfo.CB12_338.TryParseToString() == bool.TrueString)
                {
                    result += "S,";
                }
                if (answerInfo.CB12_339.TryParseToString() == bool.TrueString)
                {
                    result += "s,";
                }
                if (answerInfo.CB12_3310.TryParseToString() == bool.TrueString)
                {
                    result += "Mur,";
                }
                if (answerInfo.CB12_3311.TryParseToString() == bool.TrueString)
                {
                    result += "P1,";
                }
                if (answerInfo.CB12_3312.TryParseToString() == bool.TrueString)
                {
                    result += "K,";
                }
                if (answerInfo.CB12_3313.TryParseToString() == bool.TrueString)
                {
                    result += "Lea,";
                }
                if (answerInfo.CB12_3314.TryParseToString() == bool.TrueString)
                {
                    result += "Leb,";
                }
                if (answerInfo.CB12_3315.TryParseToString() == bool.TrueString)
                {
                    result += "Fya,";
                }
                if (answerInfo.CB12_3316.TryParseToString() == bool.TrueString)
                {
                    result += "Fyb,";
                }
                if (answerInfo.CB12_3317.TryParseToString() == bool.TrueString)
                {
                    result += "Jka,";
                }
                if (answerInfo.CB12_3318.TryParseToString() == bool.TrueString)
                {
                    result += "Jkb,";
                }
                if (answerInfo.CB12_3319.TryParseToString() == bool.TrueString)
                {
                    result += "Dia,";
                }
                if (answerInfo.CB12_3320.TryParseToString() == bool.TrueString)
                {
                    result += "UI,";
                }
                if (result.Length > 0)
                {
                    result = result.Substring(0, result.Length - 1);
                }
            }
            // A single return covers all three items. A lower-case name such as "identity1" fails
            // every test and returns "".
            return result;
        }

        /// <summary>
        /// Picks a label for one ZhiKang item from two flag fields in answerInfo.Part4: the field
        /// ending in 4 yields "阴性" and the field ending in 5 yields "阳性". Only the name argument is
        /// used, not the Name property. answerInfo and its Part4 must be non-null whenever name
        /// matches one of the three items, because both are dereferenced directly.
        /// </summary>
        public string GetZhiKangValue(string name, AnswerInfoViewModel answerInfo)
        {
            // Returned unchanged when the name is unknown or neither flag reads true.
            string value = "";
            if (name == "ZhiKang1")
            {
                // The whitespace check runs first so that ToLower is never called on null. The
                // comparison with lower-cased bool.TrueString accepts "True", "TRUE" or "true",
                // but not padded text such as " true", because nothing is trimmed.
                if (!string.IsNullOrWhiteSpace(answerInfo.Part4.CB9_14) && answerInfo.Part4.CB9_14.ToLower() == bool.TrueString.ToLower())
                {
                    // The first field wins when both read true, because the second is checked only
                    // in the else branch: CB9_14 = "true" with CB9_15 = "true" gives "阴性".
                    value = "阴性";
                }
                else if (!string.IsNullOrWhiteSpace(answerInfo.Part4.CB9_15) && answerInfo.Part4.CB9_15.ToLower() == bool.TrueString.ToLower())
                {
                    value = "阳性";
                }
            }
            else if (name == "ZhiKang2")
            {
                // ZhiKang2 and ZhiKang3 repeat the same pattern with CB9_24/CB9_25 and
                // CB9_34/CB9_35, and the first field of each pair takes precedence in the same
                // way.
                if (!string.IsNullOrWhiteSpace(answerInfo.Part4.CB9_24) && answerInfo.Part4.CB9_24.ToLower() == bool.TrueString.ToLower())
                {
                    value = "阴性";
                }
                else if (!string.IsNullOrWhiteSpace(answerInfo.Part4.CB9_25) && answerInfo.Part4.CB9_25.ToLower() == bool.TrueString.ToLower())
                {
                    value = "阳性";
                }
            }
            else if (name == "ZhiKang3")
            {
                if (!string.IsNullOrWhiteSpace(answerInfo.Part4.CB9_34) && answerInfo.Part4.CB9_34.ToLower() == bool.TrueString.ToLower())
                {
                    value = "阴性";
                }
                else if (!string.IsNullOrWhiteSpace(answerInfo.Part4.CB9_35) && answerInfo.Part4.CB9_35.ToLower() == bool.TrueString.ToLower())
                {
                    value = "阳性";
                }
            }
            // Unlike GetValue there is no "未检测" case, so an item with neither flag set returns "".
            return value;
        }

        /// <summary>
        /// Builds the same kind of list as GetIdentityValue, with identical label text and order,
        /// but reads the flags from a JObject by property name. The JSON property names must match
        /// the CB12_ keys exactly, because JObject's string indexer is case-sensitive and would not
        /// find "cb12_111".
        /// </summary>
        public string GetIdentityStandValue(string name, JObject answerInfo)
        {
            // Empty for an unknown name or when no key reads "True". answerInfo is indexed only
            // inside a matching block, so a null answerInfo throws only for the three Identity
            // names.
            string result = "";
            if (name == "Identity1")
            {
                // The indexer returns the JToken stored under the key, or null when the key is
                // absent. The token, not a string, is handed to TryParseToString, and only an
                // exact "True" result adds the label.
                if (answerInfo["CB12_111"].TryParseToString() == bool.TrueString)
                {
                    result += "D,";
                }
                if (answerInfo["CB12_112"].TryParseToString() == bool.TrueString)
                {
                    result += "C,";
                }
                if (answerInfo["CB12_113"].TryParseToString() == bool.TrueString)
                {
                    result += "c,";
                }
                if (answerInfo["CB12_114"].TryParseToString() == bool.TrueString)
                {
                    result += "E,";
                }
                if (answerInfo["CB12_115"].TryParseToString() == bool.TrueString)
                {
                    result += "e,";
                }
                if (answerInfo["CB12_116"].TryParseToString() == bool.TrueString)
                {
                    result += "M,";
                }
                if (answerInfo["CB12_117"].TryParseToString() == bool.TrueString)
                {
                    result += "N,";
                }
                if (answerInfo["CB12_118"].TryParseToString() == bool.TrueString)
                {
                    result += "S,";
                }
                if (answerInfo["CB12_119"].TryParseToString() == bool.TrueString)
                {
                    result += "s,";
                }
                if (answerInfo["CB12_1110"].TryParseToString() == bool.TrueString)
                {
                    result += "Mur,";
                }
                if (answerInfo["CB12_1111"].TryParseToString() == bool.TrueString)
                {
                    result += "P1,";
                }
                if (answerInfo["CB12_1112"].TryParseToString() == bool.TrueString)
                {
                    result += "K,";
                }
                if (answerInfo["CB12_1113"].TryParseToString() == bool.TrueString)
                {
                    result += "Lea,";
                }
                if (answerInfo["CB12_1114"].TryParseToString() == bool.TrueString)
                {
                    result += "Leb,";
                }
                if (answerInfo["CB12_1115"].TryParseToString() == bool.TrueString)
                {
                    result += "Fya,";
                }
                if (answerInfo["CB12_1116"].TryParseToString() == bool.TrueString)
                {
                    result += "Fyb,";
                }
                if (answerInfo["CB12_1117"].TryParseToString() == bool.TrueString)
                {
                    result += "Jka,";
                }
                if (answerInfo["CB12_1118"].TryParseToString() == bool.TrueString)
                {
                    result += "Jkb,";
                }
                if (answerInfo["CB12_1119"].TryParseToString() == bool.TrueString)
                {
                    result += "Dia,";
                }
                if (answerInfo["CB12_1120"].TryParseToString() == bool.TrueString)
                {
                    result += "UI,";
                }
                // Drops the trailing comma: with P1 and Dia set, "P1,Dia," becomes "P1,Dia".
                if (result.Length > 0)
                {
                    result = result.Substring(0, result.Length - 1);
                }
            }
            // Identity2 keys run from CB12_221 to CB12_2220, matching the property names used by
            // GetIdentityValue.
            if (name == "Identity2")
            {
                if (answerInfo["CB12_221"].TryParseToString() == bool.TrueString)
                {
                    result += "D,";
                }
                if (answerInfo["CB12_222"].TryParseToString() == bool.TrueString)
                {
                    result += "C,";
                }
                if (answerInfo["CB12_223"].TryParseToString() == bool.TrueString)
                {
                    result += "c,";
                }
                if (answerInfo["CB12_224"].TryParseToString() == bool.TrueString)
                {
                    result += "E,";
                }
                if (answerInfo["CB12_225"].TryParseToString() == bool.TrueString)
                {
                    result += "e,";
                }
                if (answerInfo["CB12_226"].TryParseToString() == bool.TrueString)
                {
                    result += "M,";
                }
                if (answerInfo["CB12_227"].TryParseToString() == bool.TrueString)
                {
                    result += "N,";
                }
                if (answerInfo["CB12_228"].TryParseToString() == bool.TrueString)
                {
                    result += "S,";
                }
                if (answerInfo["CB12_229"].TryParseToString() == bool.TrueString)
                {
                    result += "s,";
                }
                if (answerInfo["CB12_2210"].TryParseToString() == bool.TrueString)
                {
                    result += "Mur,";
                }
                if (answerInfo["CB12_2211"].TryParseToString() == bool.TrueString)
                {
                    result += "P1,";
                }
                if (answerInfo["CB12_2212"].TryParseToString() == bool.TrueString)
                {
                    result += "K,";
                }
                if (answerInfo["CB12_2213"].TryParseToString() == bool.TrueString)
                {
                    result += "Lea,";
                }
                if (answerInfo["CB12_2214"].TryParseToString() == bool.TrueString)
                {
                    result += "Leb,";
                }
                if (answerInfo["CB12_2215"].TryParseToString() == bool.TrueString)
                {
                    result += "Fya,";
                }
                if (answerInfo["CB12_2216"].TryParseToString() == bool.TrueString)
                {
                    result += "Fyb,";
                }
                if (answerInfo["CB12_2217"].TryParseToString() == bool.TrueString)
                {
                    result += "Jka,";
                }
                if (answerInfo["CB12_2218"].TryParseToString() == bool.TrueString)
                {
                    result += "Jkb,";
                }
                if (answerInfo["CB12_2219"].TryParseToString() == bool.TrueString)
                {
                    result += "Dia,";
                }
                if (answerInfo["CB12_2220"].TryParseToString() == bool.TrueString)
                {
                    result += "UI,";
                }

                if (result.Length > 0)
                {
                    result = result.Substring(0, result.Length - 1);
                }
            }
            // Identity3 keys run from CB12_331 to CB12_3320. A mistyped key raises no error at the
            // indexer, because an absent key yields null.
            if (name == "Identity3")
            {
                if (answerInfo["CB12_331"].TryParseToString() == bool.TrueString)
                {
                    result += "D,";
                }
                if (answerInfo["CB12_332"].TryParseToString() == bool.TrueString)
                {
                    result += "C,";
                }
                if (answerInfo["CB12_333"].TryParseToString() == bool.TrueString)
                {
                    result += "c,";
                }
                if (answerInfo["CB12_334"].TryParseToString() == bool.TrueString)
                {
                    result += "E,";
                }
                if (answerInfo["CB12_335"].TryParseToString() == bool.TrueString)
                {
                    result += "e,";
                }
                if (answerInfo["CB12_336"].TryParseToString() == bool.TrueString)
                {
                    result += "M,";
                }
                if (answerInfo["CB12_337"].TryParseToString() == bool.TrueString)
                {
                    result += "N,";
                }
                if (answerInfo["CB12_338"].TryParseToString() == bool.TrueString)
                {
                    result += "S,";
                }
                if (answerInfo["CB12_339"].TryParseToString() == bool.TrueString)
                {
                    result += "s,";
                }
                if (answerInfo["CB12_3310"].TryParseToString() == bool.TrueString)
                {
                    result += "Mur,";
                }
                if (answerInfo["CB12_3311"].TryParseToString() == bool.TrueString)
                {
                    result += "P1,";
                }
                if (answerInfo["CB12_3312"].TryParseToString() == bool.TrueString)
                {
                    result += "K,";
                }
                if (answerInfo["CB12_3313"].TryParseToString() == bool.TrueString)
                {
                    result += "Lea,";
                }
                if (answerInfo["CB12_3314"].TryParseToString() == bool.TrueString)
                {
                    result += "Leb,";
                }
                if (answerInfo["CB12_3315"].TryParseToString() == bool.TrueString)
                {
                    result += "Fya,";
                }
                if (answerInfo["CB12_3316"].TryParseToString() == bool.TrueString)
                {
                    result += "Fyb,";
                }
                if (answerInfo["CB12_3317"].TryParseToString() == bool.TrueString)
                {
                    result += "Jka,";
                }
                if (answerInfo["CB12_3318"].TryParseToString() == bool.TrueString)
                {
                    result += "Jkb,";
                }
                if (answerInfo["CB12_3319"].TryParseToString() == bool.TrueString)
                {
                    result += "Dia,";
                }
                if (answerInfo["CB12_3320"].TryParseToString() == bool.TrueString)
                {
                    result += "UI,";
                }
                if (result.Length > 0)
                {
                    result = result.Substring(0, result.Length - 1);
                }
            }
            // Each label is added at most once per item, so the list needs no deduplication before
            // it is returned.
            return result;
        }
    }
}
