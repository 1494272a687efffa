/*
 * Holds one set of answers as plain strings, grouped into six nested part classes plus a block of
 * top-level result strings, with no parsing, validation or computed values anywhere. Every value,
 * dates included, is a string, so any formatting or conversion happens wherever the object is
 * filled or read. The outer class holds one instance of each part class through settable
 * properties that start out null, so whatever builds the model must assign each part before code
 * reads its members. Only the fifth part can be read by a property name given at run time, through
 * a case-insensitive reflection lookup; the other parts are reached only through their typed
 * properties.
 */
using System;
using System.Linq;
using System.Web;

namespace peltaRia.Models.Backstage
{
    /// <summary>
    /// There is no constructor, so a new instance has every property null, the part references
    /// included; any reader that walks Part1 through Part6 must either check for null or rely on
    /// its producer to have filled them.
    /// </summary>
    public class AnswerInfoViewModel
    {
        /// <summary>
        /// Each part property refers to a nested class instance, so two view models given the same
        /// part object share it and see each other's edits.
        /// </summary>
        public Part1Class Part1 { get; set; }
        public Part2Class Part2 { get; set; }
        public Part3Class Part3 { get; set; }
        public Part4Class Part4 { get; set; }
        public Part5Class Part5 { get; set; }
        public Part6Class Part6 { get; set; }
        /// <summary>
        /// The result names are a two-digit group, an underscore and a one-digit index. Groups 11,
        /// 12 and 13 each have indexes 1 to 3, groups 21 and 22 have 1 to 3, and groups 31, 32 and
        /// 33 have 1 to 3, which gives 24 in all. Code that forms these names from numbers must
        /// produce exactly that shape: group 21, index 3 gives Result_21_3.
        /// </summary>
        public string Result_11_1 { get; set; }
        public string Result_12_1 { get; set; }
        public string Result_11_2 { get; set; }
        public string Result_12_2 { get; set; }
        public string Result_11_3 { get; set; }
        public string Result_12_3 { get; set; }
        /// <summary>
        /// The group 13 values are declared after the interleaved 11 and 12 pairs but follow the
        /// same index range of 1 to 3.
        /// </summary>
        public string Result_13_1 { get; set; }
        public string Result_13_2 { get; set; }
        public string Result_13_3 { get; set; }
        /// <summary>
        /// Group 2 has only two subgroups, 21 and 22, so there is no Result_23_x; a name built for
        /// subgroup 23 matches nothing here.
        /// </summary>
        public string Result_21_1 { get; set; }
        public string Result_22_1 { get; set; }
        public string Result_21_2 { get; set; }
        public string Result_22_2 { get; set; }
        public string Result_21_3 { get; set; }
        public string Result_22_3 { get; set; }
        /// <summary>
        /// Group 3 has three subgroups of three indexes each, declared by index: 31, 32 and 33 for
        /// index 1, then the same for indexes 2 and 3.
        /// </summary>
        public string Result_31_1 { get; set; }
        public string Result_32_1 { get; set; }
        public string Result_33_1 { get; set; }
        public string Result_31_2 { get; set; }
        public string Result_32_2 { get; set; }
        public string Result_33_2 { get; set; }
        public string Result_31_3 { get; set; }
        public string Result_32_3 { get; set; }
        public string Result_33_3 { get; set; }

        /// <summary>
        /// Holds three date fields as raw strings, two banks of nine coded answers and a free-text
        /// reason. It has no GetValue method, so its values are read only through the typed
        /// properties.
        /// </summary>
        public class Part1Class
        {
            /// <summary>
            /// RevDate, TestDate and FinishDate are strings, so nothing here checks that they parse
            /// as dates or that one comes before another; an empty or malformed value is carried
            /// through unchanged.
            /// </summary>
            public string RevDate { get; set; }
            public string TestDate { get; set; }
            /// <summary>
            /// The suffix is a bank digit followed by an item digit, so bank 1, item 9 is CB3_19.
            /// Both banks run from item 1 to item 9, with no item 0 and no tenth item.
            /// </summary>
            public string CB3_11 { get; set; }
            public string CB3_12 { get; set; }
            public string CB3_13 { get; set; }
            public string CB3_14 { get; set; }
            public string CB3_15 { get; set; }
            public string CB3_16 { get; set; }
            public string CB3_17 { get; set; }
            public string CB3_18 { get; set; }
            public string CB3_19 { get; set; }
            /// <summary>
            /// Bank 2 repeats bank 1's layout, so CB3_21 through CB3_29 line up item for item with
            /// CB3_11 through CB3_19.
            /// </summary>
            public string CB3_21 { get; set; }
            public string CB3_22 { get; set; }
            public string CB3_23 { get; set; }
            public string CB3_24 { get; set; }
            public string CB3_25 { get; set; }
            public string CB3_26 { get; set; }
            public string CB3_27 { get; set; }
            public string CB3_28 { get; set; }
            public string CB3_29 { get; set; }
            /// <summary>
            /// The name is kept as declared; any code that binds or reads this value by name must
            /// use this exact spelling.
            /// </summary>
            public string DisatifiReason { get; set; }
            public string FinishDate { get; set; }
        }

        /// <summary>
        /// Holds a grid of coded answers, seven rows numbered 1 to 7 with five columns numbered 1
        /// to 5 each, followed by fourteen numbered Factory strings. Like the other parts, it only
        /// stores values.
        /// </summary>
        public class Part2Class
        {
            /// <summary>
            /// The row digit comes first and the column digit second, so row 7, column 5 is CB5_75
            /// and row 1, column 1 is CB5_11, giving 35 properties.
            /// </summary>
            public string CB5_11 { get; set; }
            public string CB5_12 { get; set; }
            public string CB5_13 { get; set; }
            public string CB5_14 { get; set; }
            public string CB5_15 { get; set; }
            public string CB5_21 { get; set; }
            public string CB5_22 { get; set; }
            public string CB5_23 { get; set; }
            public string CB5_24 { get; set; }
            public string CB5_25 { get; set; }
            public string CB5_31 { get; set; }
            public string CB5_32 { get; set; }
            public string CB5_33 { get; set; }
            public string CB5_34 { get; set; }
            public string CB5_35 { get; set; }
            public string CB5_41 { get; set; }
            public string CB5_42 { get; set; }
            public string CB5_43 { get; set; }
            public string CB5_44 { get; set; }
            public string CB5_45 { get; set; }
            public string CB5_51 { get; set; }
            public string CB5_52 { get; set; }
            public string CB5_53 { get; set; }
            public string CB5_54 { get; set; }
            public string CB5_55 { get; set; }
            public string CB5_61 { get; set; }
            public string CB5_62 { get; set; }
            public string CB5_63 { get; set; }
            public string CB5_64 { get; set; }
            public string CB5_65 { get; set; }
            public string CB5_71 { get; set; }
            public string CB5_72 { get; set; }
            public string CB5_73 { get; set; }
            public string CB5_74 { get; set; }
            public string CB5_75 { get; set; }
            /// <summary>
            /// Factory1 to Factory14 carry an unpadded number, so Factory10 through Factory14 have
            /// two digits after the word; code that builds these names must format the number
            /// without leading zeros.
            /// </summary>
            public string Factory1 { get; set; }
            public string Factory2 { get; set; }
            public string Factory3 { get; set; }
            public string Factory4 { get; set; }
            public string Factory5 { get; set; }
            public string Factory6 { get; set; }
            public string Factory7 { get; set; }
            public string Factory8 { get; set; }
            public string Factory9 { get; set; }
            public string Factory10 { get; set; }
            public string Factory11 { get; set; }
            public string Factory12 { get; set; }
            public string Factory13 { get; set; }
            public string Factory14 { get; set; }
        }

        /// <summary>
        /// Holds a large set of coded answers with three-digit suffixes and a second, shorter set
        /// prefixed CB7_Right. Like Part1 and Part2, it has no by-name accessor.
        /// </summary>
        public class Part3Class
        {
            /// <summary>
            /// The three digits are block, row and item. Blocks 1 to 3 each have rows 1 to 4: row 1
            /// runs items 1 to 8 and rows 2 to 4 run items 1 to 9. For example, block 2, row 4,
            /// item 9 is CB7_249, and there is no CB7_119, CB7_219 or CB7_319.
            /// </summary>
            public string CB7_111 { get; set; }
            public string CB7_112 { get; set; }
            public string CB7_113 { get; set; }
            public string CB7_114 { get; set; }
            public string CB7_115 { get; set; }
            public string CB7_116 { get; set; }
            public string CB7_117 { get; set; }
            public string CB7_118 { get; set; }
            public string CB7_121 { get; set; }
            public string CB7_122 { get; set; }
            public string CB7_123 { get; set; }
            public string CB7_124 { get; set; }
            public string CB7_125 { get; set; }
            public string CB7_126 { get; set; }
            public string CB7_127 { get; set; }
            public string CB7_128 { get; set; }
            public string CB7_129 { get; set; }
            public string CB7_131 { get; set; }
            public string CB7_132 { get; set; }
            public string CB7_133 { get; set; }
            public string CB7_134 { get; set; }
            public string CB7_135 { get; set; }
            public string CB7_136 { get; set; }
            public string CB7_137 { get; set; }
            public string CB7_138 { get; set; }
            public string CB7_139 { get; set; }
            public string CB7_141 { get; set; }
            public string CB7_142 { get; set; }
            public string CB7_143 { get; set; }
            public string CB7_144 { get; set; }
            public string CB7_145 { get; set; }
            public string CB7_146 { get; set; }
            public string CB7_147 { get; set; }
            public string CB7_148 { get; set; }
            public string CB7_149 { get; set; }
            /// <summary>
            /// Block 2 repeats block 1's layout exactly, 8 items plus three rows of 9, which is 35
            /// properties.
            /// </summary>
            public string CB7_211 { get; set; }
            public string CB7_212 { get; set; }
            public string CB7_213 { get; set; }
            public string CB7_214 { get; set; }
            public string CB7_215 { get; set; }
            public string CB7_216 { get; set; }
            public string CB7_217 { get; set; }
            public string CB7_218 { get; set; }
            public string CB7_221 { get; set; }
            public string CB7_222 { get; set; }
            public string CB7_223 { get; set; }
            public string CB7_224 { get; set; }
            public string CB7_225 { get; set; }
            public string CB7_226 { get; set; }
            public string CB7_227 { get; set; }
            public string CB7_228 { get; set; }
            public string CB7_229 { get; set; }
            public string CB7_231 { get; set; }
            public string CB7_232 { get; set; }
            public string CB7_233 { get; set; }
            public string CB7_234 { get; set; }
            public string CB7_235 { get; set; }
            public string CB7_236 { get; set; }
            public string CB7_237 { get; set; }
            public string CB7_238 { get; set; }
            public string CB7_239 { get; set; }
            public string CB7_241 { get; set; }
            public string CB7_242 { get; set; }
            public string CB7_243 { get; set; }
            public string CB7_244 { get; set; }
            public string CB7_245 { get; set; }
            public string CB7_246 { get; set; }
            public string CB7_247 { get; set; }
            public string CB7_248 { get; set; }
            public string CB7_249 { get; set; }
            /// <summary>
            /// Block 3 follows the same layout, which brings the numbered CB7 set to 105 properties
            /// over the three blocks.
            /// </summary>
            public string CB7_311 { get; set; }
            public string CB7_312 { get; set; }
            public string CB7_313 { get; set; }
            public string CB7_314 { get; set; }
            public string CB7_315 { get; set; }
            public string CB7_316 { get; set; }
            public string CB7_317 { get; set; }
            public string CB7_318 { get; set; }
            public string CB7_321 { get; set; }
            public string CB7_322 { get; set; }
            public string CB7_323 { get; set; }
            public string CB7_324 { get; set; }
            public string CB7_325 { get; set; }
            public string CB7_326 { get; set; }
            public string CB7_327 { get; set; }
            public string CB7_328 { get; set; }
            public string CB7_329 { get; set; }
            public string CB7_331 { get; set; }
            public string CB7_332 { get; set; }
            public string CB7_333 { get; set; }
            public string CB7_334 { get; set; }
            public string CB7_335 { get; set; }
            public string CB7_336 { get; set; }
            public string CB7_337 { get; set; }
            public string CB7_338 { get; set; }
            public string CB7_339 { get; set; }
            public string CB7_341 { get; set; }
            public string CB7_342 { get; set; }
            public string CB7_343 { get; set; }
            public string CB7_344 { get; set; }
            public string CB7_345 { get; set; }
            public string CB7_346 { get; set; }
            public string CB7_347 { get; set; }
            public string CB7_348 { get; set; }
            public string CB7_349 { get; set; }
            /// <summary>
            /// The Right set also uses block and row digits, but with shorter rows. Row 1 has items
            /// 1 to 6 in every block; row 2 has items 1 to 5 in blocks 1 and 2 and only items 1 to
            /// 4 in block 3, so CB7_Right325 does not exist.
            /// </summary>
            public string CB7_Right111 { get; set; }
            public string CB7_Right112 { get; set; }
            public string CB7_Right113 { get; set; }
            public string CB7_Right114 { get; set; }
            public string CB7_Right115 { get; set; }
            public string CB7_Right116 { get; set; }
            public string CB7_Right121 { get; set; }
            public string CB7_Right122 { get; set; }
            public string CB7_Right123 { get; set; }
            public string CB7_Right124 { get; set; }
            public string CB7_Right125 { get; set; }
            /// <summary>
            /// Block 2 of the Right set matches block 1: six items in row 1 and five in row 2.
            /// </summary>
            public string CB7_Right211 { get; set; }
            public string CB7_Right212 { get; set; }
            public string CB7_Right213 { get; set; }
            public string CB7_Right214 { get; set; }
            public string CB7_Right215 { get; set; }
            public string CB7_Right216 { get; set; }
            public string CB7_Right221 { get; set; }
            public string CB7_Right222 { get; set; }
            public string CB7_Right223 { get; set; }
            public string CB7_Right224 { get; set; }
            public string CB7_Right225 { get; set; }
            public string CB7_Right311 { get; set; }
            public string CB7_Right312 { get; set; }
            public string CB7_Right313 { get; set; }
            public string CB7_Right314 { get; set; }
            public string CB7_Right315 { get; set; }
            public string CB7_Right316 { get; set; }
            public string CB7_Right321 { get; set; }
            public string CB7_Right322 { get; set; }
            public string CB7_Right323 { get; set; }
            public string CB7_Right324 { get; set; }
        }

        /// <summary>
        /// Holds two families of coded answers: CB8, with suffixes of varying length, and CB9, with
        /// a three-by-five grid. It also has no by-name accessor.
        /// </summary>
        public class Part4Class
        {
            /// <summary>
            /// A CB8 suffix is a block digit, a row digit and then an item number of one or two
            /// digits. CB8_111 is block 1, row 1, item 1, and CB8_1115 is block 1, row 1, item 15.
            /// Because the item number is not padded, CB8_111 is a prefix of CB8_1110 through
            /// CB8_1115, so name matching must compare whole names, not prefixes.
            /// </summary>
            public string CB8_111 { get; set; }
            public string CB8_112 { get; set; }
            public string CB8_113 { get; set; }
            public string CB8_114 { get; set; }
            public string CB8_115 { get; set; }
            public string CB8_116 { get; set; }
            public string CB8_117 { get; set; }
            public string CB8_118 { get; set; }
            public string CB8_119 { get; set; }
            /// <summary>
            /// Items 10 to 15 follow item 9 with two-digit numbers, so rows 1 to 3 of block 1 hold
            /// fifteen items each.
            /// </summary>
            public string CB8_1110 { get; set; }
            public string CB8_1111 { get; set; }
            public string CB8_1112 { get; set; }
            public string CB8_1113 { get; set; }
            public string CB8_1114 { get; set; }
            public string CB8_1115 { get; set; }
            public string CB8_121 { get; set; }
            public string CB8_122 { get; set; }
            public string CB8_123 { get; set; }
            public string CB8_124 { get; set; }
            public string CB8_125 { get; set; }
            public string CB8_126 { get; set; }
            public string CB8_127 { get; set; }
            public string CB8_128 { get; set; }
            public string CB8_129 { get; set; }
            public string CB8_1210 { get; set; }
            public string CB8_1211 { get; set; }
            public string CB8_1212 { get; set; }
            public string CB8_1213 { get; set; }
            public string CB8_1214 { get; set; }
            public string CB8_1215 { get; set; }
            public string CB8_131 { get; set; }
            public string CB8_132 { get; set; }
            public string CB8_133 { get; set; }
            public string CB8_134 { get; set; }
            public string CB8_135 { get; set; }
            public string CB8_136 { get; set; }
            public string CB8_137 { get; set; }
            public string CB8_138 { get; set; }
            public string CB8_139 { get; set; }
            public string CB8_1310 { get; set; }
            public string CB8_1311 { get; set; }
            public string CB8_1312 { get; set; }
            public string CB8_1313 { get; set; }
            public string CB8_1314 { get; set; }
            public string CB8_1315 { get; set; }
            /// <summary>
            /// Rows 4, 5 and 6 are short, with items 1 to 3 only, so CB8_144 and higher do not
            /// exist.
            /// </summary>
            public string CB8_141 { get; set; }
            public string CB8_142 { get; set; }
            public string CB8_143 { get; set; }
            public string CB8_151 { get; set; }
            public string CB8_152 { get; set; }
            public string CB8_153 { get; set; }
            public string CB8_161 { get; set; }
            public string CB8_162 { get; set; }
            public string CB8_163 { get; set; }
            /// <summary>
            /// Block 2 mirrors block 1: three rows of fifteen items followed by three rows of
            /// three.
            /// </summary>
            public string CB8_211 { get; set; }
            public string CB8_212 { get; set; }
            public string CB8_213 { get; set; }
            public string CB8_214 { get; set; }
            public string CB8_215 { get; set; }
            public string CB8_216 { get; set; }
            public string CB8_217 { get; set; }
            public string CB8_218 { get; set; }
            public string CB8_219 { get; set; }
            public string CB8_2110 { get; set; }
            public string CB8_2111 { get; set; }
            public string CB8_2112 { get; set; }
            public string CB8_2113 { get; set; }
            public string CB8_2114 { get; set; }
            public string CB8_2115 { get; set; }
            public string CB8_221 { get; set; }
            public string CB8_222 { get; set; }
            public string CB8_223 { get; set; }
            public string CB8_224 { get; set; }
            public string CB8_225 { get; set; }
            public string CB8_226 { get; set; }
            public string CB8_227 { get; set; }
            public string CB8_228 { get; set; }
            public string CB8_229 { get; set; }
            public string CB8_2210 { get; set; }
            public string CB8_2211 { get; set; }
            public string CB8_2212 { get; set; }
            public string CB8_2213 { get; set; }
            public string CB8_2214 { get; set; }
            public string CB8_2215 { get; set; }
            public string CB8_231 { get; set; }
            public string CB8_232 { get; set; }
            public string CB8_233 { get; set; }
            public string CB8_234 { get; set; }
            public string CB8_235 { get; set; }
            public string CB8_236 { get; set; }
            public string CB8_237 { get; set; }
            public string CB8_238 { get; set; }
            public string CB8_239 { get; set; }
            public string CB8_2310 { get; set; }
            public string CB8_2311 { get; set; }
            public string CB8_2312 { get; set; }
            public string CB8_2313 { get; set; }
            public string CB8_2314 { get; set; }
            public string CB8_2315 { get; set; }
            public string CB8_241 { get; set; }
            public string CB8_242 { get; set; }
            public string CB8_243 { get; set; }
            public string CB8_251 { get; set; }
            public string CB8_252 { get; set; }
            public string CB8_253 { get; set; }
            public string CB8_261 { get; set; }
            public string CB8_262 { get; set; }
            public string CB8_263 { get; set; }
            public string CB8_311 { get; set; }
            public string CB8_312 { get; set; }
            public string CB8_313 { get; set; }
            public string CB8_314 { get; set; }
            public string CB8_315 { get; set; }
            public string CB8_316 { get; set; }
            public string CB8_317 { get; set; }
            public string CB8_318 { get; set; }
            public string CB8_319 { get; set; }
            public string CB8_320 { get; set; }
            public string CB8_3110 { get; set; }
            public string CB8_3111 { get; set; }
            public string CB8_3112 { get; set; }
            public string CB8_3113 { get; set; }
            public string CB8_3114 { get; set; }
            public string CB8_3115 { get; set; }
            /// <summary>
            /// In block 3, rows 2 and 3 repeat the fifteen-item layout; for example, row 3, item 15
            /// is CB8_3315.
            /// </summary>
            public string CB8_321 { get; set; }
            public string CB8_322 { get; set; }
            public string CB8_323 { get; set; }
            public string CB8_324 { get; set; }
            public string CB8_325 { get; set; }
            public string CB8_326 { get; set; }
            public string CB8_327 { get; set; }
            public string CB8_328 { get; set; }
            public string CB8_329 { get; set; }
            public string CB8_3210 { get; set; }
            public string CB8_3211 { get; set; }
            public string CB8_3212 { get; set; }
            public string CB8_3213 { get; set; }
            public string CB8_3214 { get; set; }
            public string CB8_3215 { get; set; }
            public string CB8_331 { get; set; }
            public string CB8_332 { get; set; }
            public string CB8_333 { get; set; }
            public string CB8_334 { get; set; }
            public string CB8_335 { get; set; }
            public string CB8_336 { get; set; }
            public string CB8_337 { get; set; }
            public string CB8_338 { get; set; }
            public string CB8_339 { get; set; }
            public string CB8_3310 { get; set; }
            public string CB8_3311 { get; set; }
            public string CB8_3312 { get; set; }
            public string CB8_3313 { get; set; }
            public string CB8_3314 { get; set; }
            public string CB8_3315 { get; set; }
            /// <summary>
            /// Block 3 ends with the same three short rows of three items as the other blocks.
            /// </summary>
            public string CB8_341 { get; set; }
            public string CB8_342 { get; set; }
            public string CB8_343 { get; set; }
            public string CB8_351 { get; set; }
            public string CB8_352 { get; set; }
            public string CB8_353 { get; set; }
            public string CB8_361 { get; set; }
            public string CB8_362 { get; set; }
            public string CB8_363 { get; set; }
            /// <summary>
            /// CB9 uses a row digit then a column digit, rows 1 to 3 and columns 1 to 5, so row 3,
            /// column 5 is CB9_35. It shares this class with CB8 but follows none of CB8's naming.
            /// </summary>
            public string CB9_11 { get; set; }
            public string CB9_12 { get; set; }
            public string CB9_13 { get; set; }
            public string CB9_14 { get; set; }
            public string CB9_15 { get; set; }
            public string CB9_21 { get; set; }
            public string CB9_22 { get; set; }
            public string CB9_23 { get; set; }
            public string CB9_24 { get; set; }
            public string CB9_25 { get; set; }
            public string CB9_31 { get; set; }
            public string CB9_32 { get; set; }
            public string CB9_33 { get; set; }
            public string CB9_34 { get; set; }
            public string CB9_35 { get; set; }
        }

        /// <summary>
        /// Its public properties can be read from a string key through GetValue, so code can loop
        /// over generated names, such as CB10_ plus a suffix, instead of naming each property.
        /// </summary>
        public class Part5Class
        {
            /// <summary>
            /// Finds the property whose name equals propertyName, ignoring case, and returns its
            /// value as text, with null turned into an empty string. For example,
            /// GetValue("cb11_35") matches CB11_35 and returns its string, or "" if it was never
            /// set. The input must name an existing property: a name that matches none leaves prop
            /// null and the next call throws NullReferenceException, and a null propertyName throws
            /// on the ToLower call.
            /// </summary>
            public string GetValue(string propertyName)
            {
                var result = "";

                // GetType returns the runtime type, so an instance of a subclass would also have
                // that subclass's public properties searched.
                var type = this.GetType();
                // Both sides go through ToLower, which uses the current culture's casing rules, so
                // matching is case-insensitive. GetProperties with no arguments returns only
                // public properties, so nothing non-public is reachable by name. No two property
                // names in this class differ only by case, so at most one can match.
                var prop = type.GetProperties().FirstOrDefault(p => p.Name.ToLower() == propertyName.ToLower());
                // The null argument is the index list, which fits because none of these properties
                // is an indexer; the value comes back typed as object.
                var value = prop.GetValue(this, null);

                // A property that was never assigned reads as null here; that case falls to the
                // else branch, so callers get a non-null string when a property is found.
                if (value != null)
                {
                    // Every property in this class is a string, so ToString returns the same text
                    // unchanged.
                    result = value.ToString();
                }
                else
                {
                    result = "";
                }

                return result;
            }

            /// <summary>
            /// The CB10 suffix is block, row and item: blocks 1 to 3, rows 1 to 3 and items 1 to 5,
            /// 45 in total, so block 3, row 3, item 5 is CB10_335.
            /// </summary>
            public string CB10_111 { get; set; }
            public string CB10_112 { get; set; }
            public string CB10_113 { get; set; }
            public string CB10_114 { get; set; }
            public string CB10_115 { get; set; }
            public string CB10_121 { get; set; }
            public string CB10_122 { get; set; }
            public string CB10_123 { get; set; }
            public string CB10_124 { get; set; }
            public string CB10_125 { get; set; }
            public string CB10_131 { get; set; }
            public string CB10_132 { get; set; }
            public string CB10_133 { get; set; }
            public string CB10_134 { get; set; }
            public string CB10_135 { get; set; }
            public string CB10_211 { get; set; }
            public string CB10_212 { get; set; }
            public string CB10_213 { get; set; }
            public string CB10_214 { get; set; }
            public string CB10_215 { get; set; }
            public string CB10_221 { get; set; }
            public string CB10_222 { get; set; }
            public string CB10_223 { get; set; }
            public string CB10_224 { get; set; }
            public string CB10_225 { get; set; }
            public string CB10_231 { get; set; }
            public string CB10_232 { get; set; }
            public string CB10_233 { get; set; }
            public string CB10_234 { get; set; }
            public string CB10_235 { get; set; }
            public string CB10_311 { get; set; }
            public string CB10_312 { get; set; }
            public string CB10_313 { get; set; }
            public string CB10_314 { get; set; }
            public string CB10_315 { get; set; }
            public string CB10_321 { get; set; }
            public string CB10_322 { get; set; }
            public string CB10_323 { get; set; }
            public string CB10_324 { get; set; }
            public string CB10_325 { get; set; }
            public string CB10_331 { get; set; }
            public string CB10_332 { get; set; }
            public string CB10_333 { get; set; }
            public string CB10_334 { get; set; }
            public string CB10_335 { get; set; }
            /// <summary>
            /// This is the one CB10 value outside the numbered grid; a loop over generated suffixes
            /// will not reach it, so it must be read separately, for example with
            /// GetValue("CB10_Others").
            /// </summary>
            public string CB10_Others { get; set; }
            /// <summary>
            /// CB11 uses a row digit then a column digit, rows 1 to 3 and columns 1 to 5, the same
            /// shape as CB9 in Part4.
            /// </summary>
            public string CB11_11 { get; set; }
            public string CB11_12 { get; set; }
            public string CB11_13 { get; set; }
            public string CB11_14 { get; set; }
            public string CB11_15 { get; set; }
            public string CB11_21 { get; set; }
            public string CB11_22 { get; set; }
            public string CB11_23 { get; set; }
            public string CB11_24 { get; set; }
            public string CB11_25 { get; set; }
            public string CB11_31 { get; set; }
            public string CB11_32 { get; set; }
            public string CB11_33 { get; set; }
            public string CB11_34 { get; set; }
            public string CB11_35 { get; set; }
            /// <summary>
            /// CB12 has three runs of twenty items. Each run's prefix is a doubled digit, 11, 22 or
            /// 33, followed by an unpadded item number from 1 to 20, so run 1, item 20 is CB12_1120
            /// and run 3, item 4 is CB12_334; there is no CB12_12x or CB12_21x.
            /// </summary>
            public string CB12_111 { get; set; }
            public string CB12_112 { get; set; }
            public string CB12_113 { get; set; }
            public string CB12_114 { get; set; }
            public string CB12_115 { get; set; }
            public string CB12_116 { get; set; }
            public string CB12_117 { get; set; }
            public string CB12_118 { get; set; }
            public string CB12_119 { get; set; }
            public string CB12_1110 { get; set; }
            public string CB12_1111 { get; set; }
            public string CB12_1112 { get; set; }
            public string CB12_1113 { get; set; }
            public string CB12_1114 { get; set; }
            public string CB12_1115 { get; set; }
            public string CB12_1116 { get; set; }
            public string CB12_1117 { get; set; }
            public string CB12_1118 { get; set; }
            public string CB12_1119 { get; set; }
            public string CB12_1120 { get; set; }
            /// <summary>
            /// The second run uses prefix 22 with items 1 to 20; item 10, for example, is
            /// CB12_2210.
            /// </summary>
            public string CB12_221 { get; set; }
            public string CB12_222 { get; set; }
            public string CB12_223 { get; set; }
            public string CB12_224 { get; set; }
            public string CB12_225 { get; set; }
            public string CB12_226 { get; set; }
            public string CB12_227 { get; set; }
            public string CB12_228 { get; set; }
            public string CB12_229 { get; set; }
            public string CB12_2210 { get; set; }
            public string CB12_2211 { get; set; }
            public string CB12_2212 { get; set; }
            public string CB12_2213 { get; set; }
            public string CB12_2214 { get; set; }
            public string CB12_2215 { get; set; }
            public string CB12_2216 { get; set; }
            public string CB12_2217 { get; set; }
            public string CB12_2218 { get; set; }
            public string CB12_2219 { get; set; }
            public string CB12_2220 { get; set; }
            /// <summary>
            /// The third run uses prefix 33 with items 1 to 20; item 15 is CB12_3315.
            /// </summary>
            public string CB12_331 { get; set; }
            public string CB12_332 { get; set; }
            public string CB12_333 { get; set; }
            public string CB12_334 { get; set; }
            public string CB12_335 { get; set; }
            public string CB12_336 { get; set; }
            public string CB12_337 { get; set; }
            public string CB12_338 { get; set; }
            public string CB12_339 { get; set; }
            public string CB12_3310 { get; set; }
            public string CB12_3311 { get; set; }
            public string CB12_3312 { get; set; }
            public string CB12_3313 { get; set; }
            public string CB12_3314 { get; set; }
            public string CB12_3315 { get; set; }
            public string CB12_3316 { get; set; }
            public string CB12_3317 { get; set; }
            public string CB12_3318 { get; set; }
            public string CB12_3319 { get; set; }
            public string CB12_3320 { get; set; }
            /// <summary>
            /// This free-text value shares the 12 in its name with the CB12 runs but not their
            /// prefix, so loops built on CB12_ suffixes never reach it.
            /// </summary>
            public string Txt12_OtherFunc { get; set; }
        }

        /// <summary>
        /// Holds nine strings laid out as three letters, W, Y and Z, crossed with three kinds, ABO,
        /// RhD and KangYuanFenXing. Each name is Part6_, then the letter, an underscore and the
        /// kind, for example Part6_Y_RhD.
        /// </summary>
        public class Part6Class
        {
            /// <summary>
            /// The strings are grouped by kind, and within each kind the letters always run W, Y,
            /// Z.
            /// </summary>
            public string Part6_W_ABO { get; set; }
            public string Part6_Y_ABO { get; set; }
            public string Part6_Z_ABO { get; set; }
            /// <summary>
            /// This second kind repeats the same three letters in the same order.
            /// </summary>
            public string Part6_W_RhD { get; set; }
            public string Part6_Y_RhD { get; set; }
            public string Part6_Z_RhD { get; set; }
            /// <summary>
            /// As with every Part6 name, the class prefix is part of the property name itself, so
            /// the full name is Part6_Z_KangYuanFenXing and not just its suffix.
            /// </summary>
            public string Part6_W_KangYuanFenXing { get; set; }
            public string Part6_Y_KangYuanFenXing { get; set; }
            public string Part6_Z_KangYuanFenXing { get; set; }
        }
    }
}
