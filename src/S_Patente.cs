/*
 * Checks a vehicle plate string by turning its letters into digits and handing the result to the
 * modulo-11 check in S_Rut. Validar removes separators, upper-cases the text and splits off the
 * last character as the check character. It then picks the old or new scheme by whether the third
 * and fourth characters parse as an integer. For the old scheme, getNumLetrasAntigua turns the
 * two-letter prefix into three digits; for the new scheme, getNumLetrasNueva turns each of the
 * first four letters into one digit. The mapped digits, the rest of the plate and the check
 * character are joined, and S_Rut.Validar gives the answer.
 */
using System;
using System.Collections.Generic;

namespace Util
{
    // Clase para validar patentes nacionales del antiguo y nuevo sistema.
    public class S_Patente
    {
        // Public.
        public bool Validar(string patente)
        {
            // Quitar cosas no necesarias de la patente.
            patente = patente.Replace(".", "");
            // Separators are removed wherever they appear, not only at fixed places. This makes
            // the last character the check character and lets the scheme test read fixed positions
            // whatever formatting the caller used. For example, "AA.12.34-8" becomes "AA12348".
            // The order of these Replace calls does not change the result.
            patente = patente.Replace("-", "");
            // Commas are dropped the same way. Any other character, such as a space, stays in the
            // string. A space among the body digits reaches S_Rut, where parsing it as a digit
            // fails and the result is false.
            patente = patente.Replace(",", "");
            // Upper-casing is needed because both lookup tables compare with string.Equals, which
            // is ordinal and case-sensitive, against upper-case keys. Without it, "bcdf129" would
            // map every letter to an empty string and only "129" would reach S_Rut. It also lets a
            // lower-case "k" check character match the "K" test in S_Rut.
            patente = patente.ToUpper();
            // The check character is always the last one after cleaning, and it may be a letter
            // such as "K". These steps sit before any try block. A null plate therefore throws
            // NullReferenceException at the first Replace, and an empty or all-separator plate
            // throws ArgumentOutOfRangeException here, because Substring gets a start index of -1.
            // In both cases the exception reaches the caller instead of Validar returning false.
            string DV = patente.Substring(patente.Length - 1, 1);
            // Only the last character is dropped, so from here patente holds just the body, for
            // example "AA1234" or "BCDF12". The check character travels separately in DV and is
            // appended again right before the S_Rut call in either branch.
            patente = patente.Remove(patente.Length - 1);

            // Validar si es del antiguo sistema. El nuevo sistema solo tiene numeros y letras, en cambio el antiguo sistema tiene numeros.
            bool esAntiguoSistema = false;
            // The scheme is decided only from the characters at indexes 2 and 3. "AA1234" gives
            // "12", which parses, so it is treated as old. "BCDF12" gives "DF", which throws, so
            // it is treated as new. A body shorter than four characters makes Substring throw,
            // which also lands in the catch and picks the new branch. There, Substring(0, 4)
            // throws again and the outer catch makes Validar return false.
            try
            {
                // The parsed value is discarded; only whether the parse succeeds matters.
                // int.Parse with its default style also accepts surrounding whitespace and a
                // leading sign. Nothing beyond these two characters is examined here, so the other
                // body characters are first tested when S_Rut parses them one at a time.
                int.Parse(patente.Substring(2, 2));
                // This line is reached only when both characters form an integer. A plate whose
                // third and fourth characters are digits therefore never takes the new-scheme
                // branch.
                esAntiguoSistema = true;
            }
            catch
            {
                // Any exception from Substring or int.Parse selects the new scheme, whether it
                // comes from a non-numeric pair or from a body too short to slice. So every plate
                // with a letter at index 2 or 3 goes through getNumLetrasNueva.
                esAntiguoSistema = false;
            }

            // Calcular DV y comparar con el ingresado.
            try
            {
                // Antiguo.
                if (esAntiguoSistema)
                {
                    // The two-letter prefix becomes three digits, and the whole rest of the body
                    // is kept as it is, whatever its length. Tracing "AA1234-8":
                    // getNumLetrasAntigua("AA") gives "001", so S_Rut receives "00112348". Weights
                    // 2,3,4,5,6,7,2 applied right to left to "0011234" give 8+9+8+5+6+0+0 = 36.
                    // Then 36 % 11 = 3 and 11 - 3 = 8, which matches the entered 8, so the result
                    // is true. An unlisted prefix maps to "", so only the body digits are checked.
                    return new S_Rut().Validar(getNumLetrasAntigua(patente.Substring(0, 2)) + patente.Remove(0, 2) + DV);
                }
                // Nuevo.
                else
                {
                    // patente_num collects one digit per mapped letter. It starts empty so that
                    // letters without an entry add nothing and do not stop the loop.
                    String patente_num = "";
                    // The first four characters are taken as the letter block without checking
                    // that they are letters. A body shorter than four characters throws here, and
                    // the catch below turns that into false.
                    string letras = patente.Substring(0, 4); // 4 letras del nuevo sistema.
                    // Letters are translated in order, so the digit string keeps the letters'
                    // left-to-right order. The weighting in S_Rut depends on position, so swapping
                    // two letters that map to different digits changes the expected check digit.
                    for (int i = 0; i < letras.Length; i++)
                    {
                        // Each character goes through getNumLetrasNueva on its own. A letter
                        // missing from that table, such as a vowel, returns an empty string, so
                        // the digit string comes out shorter than four digits and is still passed
                        // on and checked. A digit inside this block also maps to "", because the
                        // table has only letter keys.
                        patente_num += getNumLetrasNueva(letras[i].ToString());
                    }
                    // The mapped digits, the remaining body characters and the check character
                    // form the number S_Rut checks. Tracing "BCDF12-9": B, C, D and F give "1234"
                    // and the remainder is "12", so S_Rut receives "1234129". Weights 2 to 7
                    // applied right to left to "123412" give 4+3+16+15+12+7 = 57. Then 57 % 11 = 2
                    // and 11 - 2 = 9, which equals the entered 9, so the result is true. With an
                    // entered 5 the same sum gives false.
                    return new S_Rut().Validar(patente_num + patente.Remove(0, 4) + DV);
                }
            }
            catch
            {
                // This catches failures while slicing or mapping in either branch, such as a body
                // too short for Substring(0, 4). S_Rut.Validar catches its own exceptions,
                // including a non-digit body character, and returns false. Those cases therefore
                // arrive here as a normal return value, not as an exception.
                return false;
            }
        }

        // XXXX-XX.
        private string getNumLetrasNueva(string letra_patente)
        {
            // Maps one upper-case letter of the new scheme to one digit character. Only B, C, D,
            // F, G, H, J, K, L, P, R, S, T, V, W, X, Y and Z have entries. Every other input,
            // including A, E, I, M, N, O, Q, U, digits and lower-case letters, falls through to
            // the empty string. Several letters share a digit: both C and R return "2", and both L
            // and Z return "9". Plates that differ only by such a pair therefore produce the same
            // number and the same expected check digit.
            if (letra_patente.Equals("B")) return "1";
            else if (letra_patente.Equals("C")) return "2";
            else if (letra_patente.Equals("D")) return "3";
            else if (letra_patente.Equals("F")) return "4";
            else if (letra_patente.Equals("G")) return "5";
            else if (letra_patente.Equals("H")) return "6";
            else if (letra_patente.Equals("J")) return "7";
            else if (letra_patente.Equals("K")) return "8";
            else if (letra_patente.Equals("L")) return "9";
            else if (letra_patente.Equals("P")) return "0";
            else if (letra_patente.Equals("R")) return "2";
            else if (letra_patente.Equals("S")) return "3";
            else if (letra_patente.Equals("T")) return "4";
            else if (letra_patente.Equals("V")) return "5";
            else if (letra_patente.Equals("W")) return "6";
            else if (letra_patente.Equals("X")) return "7";
            else if (letra_patente.Equals("Y")) return "8";
            else if (letra_patente.Equals("Z")) return "9";
            else return "";
        }

        // XX-XX.
        private string getNumLetrasAntigua(string letra_patente)
        {
            // Maps an upper-case two-letter old-scheme prefix to a three-character, zero-padded
            // digit string. Branches are tested from the top, and the first key equal to the input
            // decides the result; a pair without an entry returns the empty string. The padding
            // keeps the prefix at three digits. Leading zeros add nothing to the weighted sum in
            // S_Rut, because zero times any weight is zero, so "0011234" scores the same as
            // "11234". An empty result removes the prefix's part entirely, leaving only the body
            // digits to be checked.
            if (letra_patente.Equals("AA")) return "001";
            else if (letra_patente.Equals("EA")) return "004";
            else if (letra_patente.Equals("HA")) return "007";
            else if (letra_patente.Equals("EB")) return "010";
            else if (letra_patente.Equals("HB")) return "013";
            else if (letra_patente.Equals("EC")) return "016";
            else if (letra_patente.Equals("HC")) return "019";
            else if (letra_patente.Equals("FD")) return "022";
            else if (letra_patente.Equals("AE")) return "025";
            else if (letra_patente.Equals("EE")) return "028";
            else if (letra_patente.Equals("HE")) return "031";
            else if (letra_patente.Equals("CF")) return "034";
            else if (letra_patente.Equals("GF")) return "037";
            else if (letra_patente.Equals("BG")) return "040";
            else if (letra_patente.Equals("FG")) return "043";
            else if (letra_patente.Equals("BH")) return "046";
            else if (letra_patente.Equals("FH")) return "049";
            else if (letra_patente.Equals("AJ")) return "052";
            else if (letra_patente.Equals("EJ")) return "055";
            else if (letra_patente.Equals("HJ")) return "058";
            else if (letra_patente.Equals("EK")) return "061";
            else if (letra_patente.Equals("HK")) return "064";
            else if (letra_patente.Equals("CL")) return "067";
            else if (letra_patente.Equals("GL")) return "070";
            else if (letra_patente.Equals("BN")) return "073";
            else if (letra_patente.Equals("FN")) return "076";
            else if (letra_patente.Equals("AP")) return "079";
            else if (letra_patente.Equals("EP")) return "082";
            else if (letra_patente.Equals("HP")) return "085";
            else if (letra_patente.Equals("CR")) return "088";
            else if (letra_patente.Equals("GR")) return "091";
            else if (letra_patente.Equals("BS")) return "094";
            else if (letra_patente.Equals("FS")) return "097";
            else if (letra_patente.Equals("AT")) return "100";
            else if (letra_patente.Equals("ET")) return "103";
            else if (letra_patente.Equals("HT")) return "106";
            else if (letra_patente.Equals("CU")) return "109";
            else if (letra_patente.Equals("GU")) return "112";
            else if (letra_patente.Equals("BV")) return "115";
            else if (letra_patente.Equals("FV")) return "118";
            else if (letra_patente.Equals("AX")) return "121";
            else if (letra_patente.Equals("EX")) return "124";
            else if (letra_patente.Equals("HX")) return "127";
            else if (letra_patente.Equals("EY")) return "130";
            else if (letra_patente.Equals("HY")) return "133";
            else if (letra_patente.Equals("CZ")) return "136";
            else if (letra_patente.Equals("GZ")) return "139";
            else if (letra_patente.Equals("DD")) return "142";
            else if (letra_patente.Equals("DG")) return "145";
            else if (letra_patente.Equals("DJ")) return "148";
            else if (letra_patente.Equals("DN")) return "151";
            else if (letra_patente.Equals("DS")) return "154";
            else if (letra_patente.Equals("DV")) return "157";
            else if (letra_patente.Equals("DZ")) return "160";
            else if (letra_patente.Equals("KC")) return "163";
            else if (letra_patente.Equals("KF")) return "166";
            else if (letra_patente.Equals("KJ")) return "169";
            else if (letra_patente.Equals("KN")) return "172";
            else if (letra_patente.Equals("KS")) return "175";
            else if (letra_patente.Equals("KV")) return "178";
            else if (letra_patente.Equals("KZ")) return "181";
            else if (letra_patente.Equals("LC")) return "184";
            else if (letra_patente.Equals("LF")) return "187";
            else if (letra_patente.Equals("LJ")) return "190";
            else if (letra_patente.Equals("LN")) return "193";
            else if (letra_patente.Equals("LS")) return "196";
            else if (letra_patente.Equals("LV")) return "199";
            else if (letra_patente.Equals("LZ")) return "202";
            else if (letra_patente.Equals("NC")) return "205";
            else if (letra_patente.Equals("NF")) return "208";
            else if (letra_patente.Equals("NJ")) return "211";
            else if (letra_patente.Equals("NN")) return "214";
            else if (letra_patente.Equals("NS")) return "217";
            else if (letra_patente.Equals("NV")) return "220";
            else if (letra_patente.Equals("PA")) return "223";
            else if (letra_patente.Equals("PD")) return "226";
            else if (letra_patente.Equals("PG")) return "229";
            else if (letra_patente.Equals("PK")) return "232";
            else if (letra_patente.Equals("PP")) return "235";
            else if (letra_patente.Equals("PU")) return "238";
            else if (letra_patente.Equals("PY")) return "241";
            else if (letra_patente.Equals("RA")) return "244";
            else if (letra_patente.Equals("RD")) return "247";
            else if (letra_patente.Equals("RG")) return "250";
            else if (letra_patente.Equals("RK")) return "253";
            else if (letra_patente.Equals("RP")) return "256";
            else if (letra_patente.Equals("RT")) return "259";
            else if (letra_patente.Equals("RX")) return "262";
            else if (letra_patente.Equals("HZ")) return "265";
            else if (letra_patente.Equals("SC")) return "268";
            else if (letra_patente.Equals("SF")) return "271";
            else if (letra_patente.Equals("SJ")) return "274";
            else if (letra_patente.Equals("SN")) return "277";
            else if (letra_patente.Equals("SS")) return "280";
            else if (letra_patente.Equals("SV")) return "283";
            else if (letra_patente.Equals("SZ")) return "286";
            else if (letra_patente.Equals("TC")) return "289";
            else if (letra_patente.Equals("TF")) return "292";
            else if (letra_patente.Equals("TJ")) return "295";
            else if (letra_patente.Equals("TN")) return "298";
            else if (letra_patente.Equals("TS")) return "301";
            else if (letra_patente.Equals("TV")) return "304";
            else if (letra_patente.Equals("TZ")) return "307";
            else if (letra_patente.Equals("UC")) return "310";
            else if (letra_patente.Equals("UF")) return "313";
            else if (letra_patente.Equals("UJ")) return "316";
            else if (letra_patente.Equals("UN")) return "319";
            else if (letra_patente.Equals("US")) return "322";
            else if (letra_patente.Equals("UV")) return "325";
            else if (letra_patente.Equals("UZ")) return "328";
            else if (letra_patente.Equals("VC")) return "331";
            else if (letra_patente.Equals("VF")) return "334";
            else if (letra_patente.Equals("VJ")) return "337";
            else if (letra_patente.Equals("VN")) return "340";
            else if (letra_patente.Equals("VS")) return "343";
            else if (letra_patente.Equals("VV")) return "346";
            else if (letra_patente.Equals("VZ")) return "349";
            else if (letra_patente.Equals("XC")) return "352";
            else if (letra_patente.Equals("XF")) return "355";
            else if (letra_patente.Equals("XJ")) return "358";
            else if (letra_patente.Equals("XM")) return "361";
            else if (letra_patente.Equals("XQ")) return "364";
            else if (letra_patente.Equals("XT")) return "367";
            else if (letra_patente.Equals("XX")) return "370";
            else if (letra_patente.Equals("YA")) return "373";
            else if (letra_patente.Equals("JB")) return "376";
            else if (letra_patente.Equals("JE")) return "379";
            else if (letra_patente.Equals("YE")) return "382";
            else if (letra_patente.Equals("YH")) return "385";
            else if (letra_patente.Equals("YL")) return "388";
            else if (letra_patente.Equals("YR")) return "391";
            else if (letra_patente.Equals("YU")) return "394";
            else if (letra_patente.Equals("YY")) return "397";
            else if (letra_patente.Equals("ZB")) return "400";
            else if (letra_patente.Equals("ZE")) return "403";
            else if (letra_patente.Equals("ZH")) return "406";
            else if (letra_patente.Equals("ZK")) return "409";
            else if (letra_patente.Equals("JG")) return "412";
            else if (letra_patente.Equals("ZP")) return "415";
            else if (letra_patente.Equals("ZT")) return "418";
            else if (letra_patente.Equals("ZX")) return "421";
            else if (letra_patente.Equals("WA")) return "430";
            else if (letra_patente.Equals("WD")) return "433";
            else if (letra_patente.Equals("WG")) return "436";
            else if (letra_patente.Equals("WK")) return "439";
            else if (letra_patente.Equals("WP")) return "442";
            else if (letra_patente.Equals("WT")) return "445";
            else if (letra_patente.Equals("JK")) return "448";
            else if (letra_patente.Equals("WX")) return "451";
            else if (letra_patente.Equals("ZW")) return "454";
            else if (letra_patente.Equals("UW")) return "457";
            else if (letra_patente.Equals("RW")) return "460";
            else if (letra_patente.Equals("LW")) return "463";
            else if (letra_patente.Equals("MY")) return "466";
            else if (letra_patente.Equals("MU")) return "469";
            else if (letra_patente.Equals("BA")) return "002";
            else if (letra_patente.Equals("FA")) return "005";
            else if (letra_patente.Equals("AB")) return "008";
            else if (letra_patente.Equals("FB")) return "011";
            else if (letra_patente.Equals("AC")) return "014";
            else if (letra_patente.Equals("FC")) return "017";
            else if (letra_patente.Equals("BD")) return "020";
            else if (letra_patente.Equals("GD")) return "023";
            else if (letra_patente.Equals("BE")) return "026";
            else if (letra_patente.Equals("FE")) return "029";
            else if (letra_patente.Equals("AF")) return "032";
            else if (letra_patente.Equals("EF")) return "035";
            else if (letra_patente.Equals("HF")) return "038";
            else if (letra_patente.Equals("CG")) return "041";
            else if (letra_patente.Equals("HG")) return "044";
            else if (letra_patente.Equals("CH")) return "047";
            else if (letra_patente.Equals("GH")) return "050";
            else if (letra_patente.Equals("BJ")) return "053";
            else if (letra_patente.Equals("FJ")) return "056";
            else if (letra_patente.Equals("BK")) return "059";
            else if (letra_patente.Equals("FK")) return "062";
            else if (letra_patente.Equals("AL")) return "065";
            else if (letra_patente.Equals("EL")) return "068";
            else if (letra_patente.Equals("HL")) return "071";
            else if (letra_patente.Equals("CN")) return "074";
            else if (letra_patente.Equals("GN")) return "077";
            else if (letra_patente.Equals("BP")) return "080";
            else if (letra_patente.Equals("FP")) return "083";
            else if (letra_patente.Equals("AR")) return "086";
            else if (letra_patente.Equals("ER")) return "089";
            else if (letra_patente.Equals("HR")) return "092";
            else if (letra_patente.Equals("CS")) return "095";
            else if (letra_patente.Equals("GS")) return "098";
            else if (letra_patente.Equals("BT")) return "101";
            else if (letra_patente.Equals("FT")) return "104";
            else if (letra_patente.Equals("AU")) return "107";
            else if (letra_patente.Equals("EU")) return "110";
            else if (letra_patente.Equals("HU")) return "113";
            else if (letra_patente.Equals("CV")) return "116";
            else if (letra_patente.Equals("GV")) return "119";
            else if (letra_patente.Equals("BX")) return "122";
            else if (letra_patente.Equals("FX")) return "125";
            else if (letra_patente.Equals("BY")) return "128";
            else if (letra_patente.Equals("FY")) return "131";
            else if (letra_patente.Equals("AZ")) return "134";
            else if (letra_patente.Equals("EZ")) return "137";
            else if (letra_patente.Equals("DA")) return "140";
            else if (letra_patente.Equals("DE")) return "143";
            else if (letra_patente.Equals("DH")) return "146";
            else if (letra_patente.Equals("DK")) return "149";
            else if (letra_patente.Equals("DP")) return "152";
            else if (letra_patente.Equals("DT")) return "155";
            else if (letra_patente.Equals("DX")) return "158";
            else if (letra_patente.Equals("KA")) return "161";
            else if (letra_patente.Equals("KD")) return "164";
            else if (letra_patente.Equals("KG")) return "167";
            else if (letra_patente.Equals("KK")) return "170";
            else if (letra_patente.Equals("KP")) return "173";
            else if (letra_patente.Equals("KT")) return "176";
            else if (letra_patente.Equals("KX")) return "179";
            else if (letra_patente.Equals("LA")) return "182";
            else if (letra_patente.Equals("LD")) return "185";
            else if (letra_patente.Equals("LG")) return "188";
            else if (letra_patente.Equals("LK")) return "191";
            else if (letra_patente.Equals("LP")) return "194";
            else if (letra_patente.Equals("LT")) return "197";
            else if (letra_patente.Equals("LX")) return "200";
            else if (letra_patente.Equals("NA")) return "203";
            else if (letra_patente.Equals("ND")) return "206";
            else if (letra_patente.Equals("NG")) return "209";
            else if (letra_patente.Equals("NK")) return "212";
            else if (letra_patente.Equals("NP")) return "215";
            else if (letra_patente.Equals("NT")) return "218";
            else if (letra_patente.Equals("NY")) return "221";
            else if (letra_patente.Equals("PB")) return "224";
            else if (letra_patente.Equals("PE")) return "227";
            else if (letra_patente.Equals("PH")) return "230";
            else if (letra_patente.Equals("PL")) return "233";
            else if (letra_patente.Equals("PS")) return "236";
            else if (letra_patente.Equals("PV")) return "239";
            else if (letra_patente.Equals("PZ")) return "242";
            else if (letra_patente.Equals("RB")) return "245";
            else if (letra_patente.Equals("RE")) return "248";
            else if (letra_patente.Equals("RH")) return "251";
            else if (letra_patente.Equals("RL")) return "254";
            else if (letra_patente.Equals("RR")) return "257";
            else if (letra_patente.Equals("RU")) return "260";
            else if (letra_patente.Equals("RY")) return "263";
            else if (letra_patente.Equals("SA")) return "266";
            else if (letra_patente.Equals("SD")) return "269";
            else if (letra_patente.Equals("SG")) return "272";
            else if (letra_patente.Equals("SK")) return "275";
            else if (letra_patente.Equals("SP")) return "278";
            else if (letra_patente.Equals("ST")) return "281";
            else if (letra_patente.Equals("SX")) return "284";
            else if (letra_patente.Equals("TA")) return "287";
            else if (letra_patente.Equals("TD")) return "290";
            else if (letra_patente.Equals("TG")) return "293";
            else if (letra_patente.Equals("TK")) return "296";
            else if (letra_patente.Equals("TP")) return "299";
            else if (letra_patente.Equals("TT")) return "302";
            else if (letra_patente.Equals("TX")) return "305";
            else if (letra_patente.Equals("UA")) return "308";
            else if (letra_patente.Equals("UD")) return "311";
            else if (letra_patente.Equals("UG")) return "314";
            else if (letra_patente.Equals("UK")) return "317";
            else if (letra_patente.Equals("UP")) return "320";
            else if (letra_patente.Equals("UT")) return "323";
            else if (letra_patente.Equals("UX")) return "326";
            else if (letra_patente.Equals("VA")) return "329";
            else if (letra_patente.Equals("VD")) return "332";
            else if (letra_patente.Equals("VG")) return "335";
            else if (letra_patente.Equals("VK")) return "338";
            else if (letra_patente.Equals("VP")) return "341";
            else if (letra_patente.Equals("VT")) return "344";
            else if (letra_patente.Equals("VX")) return "347";
            else if (letra_patente.Equals("XA")) return "350";
            else if (letra_patente.Equals("XD")) return "353";
            else if (letra_patente.Equals("XG")) return "356";
            else if (letra_patente.Equals("XK")) return "359";
            else if (letra_patente.Equals("XN")) return "362";
            else if (letra_patente.Equals("XR")) return "365";
            else if (letra_patente.Equals("XU")) return "368";
            else if (letra_patente.Equals("XY")) return "371";
            else if (letra_patente.Equals("YB")) return "374";
            else if (letra_patente.Equals("JC")) return "377";
            else if (letra_patente.Equals("YC")) return "380";
            else if (letra_patente.Equals("YF")) return "383";
            else if (letra_patente.Equals("YJ")) return "386";
            else if (letra_patente.Equals("YN")) return "389";
            else if (letra_patente.Equals("YS")) return "392";
            else if (letra_patente.Equals("YV")) return "395";
            else if (letra_patente.Equals("YZ")) return "398";
            else if (letra_patente.Equals("ZC")) return "401";
            else if (letra_patente.Equals("ZF")) return "404";
            else if (letra_patente.Equals("ZI")) return "407";
            else if (letra_patente.Equals("ZL")) return "410";
            else if (letra_patente.Equals("JH")) return "413";
            else if (letra_patente.Equals("ZR")) return "416";
            else if (letra_patente.Equals("ZU")) return "419";
            else if (letra_patente.Equals("ZY")) return "422";
            else if (letra_patente.Equals("WB")) return "431";
            else if (letra_patente.Equals("WE")) return "434";
            else if (letra_patente.Equals("WH")) return "437";
            else if (letra_patente.Equals("WL")) return "440";
            else if (letra_patente.Equals("WR")) return "443";
            else if (letra_patente.Equals("WU")) return "446";
            else if (letra_patente.Equals("WV")) return "449";
            else if (letra_patente.Equals("WY")) return "452";
            else if (letra_patente.Equals("YW")) return "455";
            else if (letra_patente.Equals("TW")) return "458";
            else if (letra_patente.Equals("PW")) return "461";
            else if (letra_patente.Equals("KW")) return "464";
            else if (letra_patente.Equals("MX")) return "467";
            else if (letra_patente.Equals("MT")) return "470";
            else if (letra_patente.Equals("CA")) return "003";
            else if (letra_patente.Equals("GA")) return "006";
            else if (letra_patente.Equals("CB")) return "009";
            else if (letra_patente.Equals("GB")) return "012";
            else if (letra_patente.Equals("BC")) return "015";
            else if (letra_patente.Equals("GC")) return "018";
            else if (letra_patente.Equals("ED")) return "021";
            else if (letra_patente.Equals("HD")) return "024";
            else if (letra_patente.Equals("CE")) return "027";
            else if (letra_patente.Equals("GE")) return "030";
            else if (letra_patente.Equals("BF")) return "033";
            else if (letra_patente.Equals("FF")) return "036";
            else if (letra_patente.Equals("AG")) return "039";
            else if (letra_patente.Equals("EG")) return "042";
            else if (letra_patente.Equals("AH")) return "045";
            else if (letra_patente.Equals("EH")) return "048";
            else if (letra_patente.Equals("HH")) return "051";
            else if (letra_patente.Equals("CJ")) return "054";
            else if (letra_patente.Equals("GJ")) return "057";
            else if (letra_patente.Equals("CK")) return "060";
            else if (letra_patente.Equals("GK")) return "063";
            else if (letra_patente.Equals("BL")) return "066";
            else if (letra_patente.Equals("FL")) return "069";
            else if (letra_patente.Equals("AN")) return "072";
            else if (letra_patente.Equals("EN")) return "075";
            else if (letra_patente.Equals("HN")) return "078";
            else if (letra_patente.Equals("CP")) return "081";
            else if (letra_patente.Equals("GP")) return "084";
            else if (letra_patente.Equals("BR")) return "087";
            else if (letra_patente.Equals("FR")) return "090";
            else if (letra_patente.Equals("AS")) return "093";
            else if (letra_patente.Equals("ES")) return "096";
            else if (letra_patente.Equals("HS")) return "099";
            else if (letra_patente.Equals("CT")) return "102";
            else if (letra_patente.Equals("GT")) return "105";
            else if (letra_patente.Equals("BU")) return "108";
            else if (letra_patente.Equals("FU")) return "111";
            else if (letra_patente.Equals("AV")) return "114";
            else if (letra_patente.Equals("EV")) return "117";
            else if (letra_patente.Equals("HV")) return "120";
            else if (letra_patente.Equals("CX")) return "123";
            else if (letra_patente.Equals("GX")) return "126";
            else if (letra_patente.Equals("CY")) return "129";
            else if (letra_patente.Equals("GY")) return "132";
            else if (letra_patente.Equals("BZ")) return "135";
            else if (letra_patente.Equals("FZ")) return "138";
            else if (letra_patente.Equals("DB")) return "141";
            else if (letra_patente.Equals("DF")) return "144";
            else if (letra_patente.Equals("DI")) return "147";
            else if (letra_patente.Equals("DL")) return "150";
            else if (letra_patente.Equals("DR")) return "153";
            else if (letra_patente.Equals("DU")) return "156";
            else if (letra_patente.Equals("DY")) return "159";
            else if (letra_patente.Equals("KB")) return "162";
            else if (letra_patente.Equals("KE")) return "165";
            else if (letra_patente.Equals("KH")) return "168";
            else if (letra_patente.Equals("KL")) return "171";
            else if (letra_patente.Equals("KR")) return "174";
            else if (letra_patente.Equals("KU")) return "177";
            else if (letra_patente.Equals("KY")) return "180";
            else if (letra_patente.Equals("LB")) return "183";
            else if (letra_patente.Equals("LE")) return "186";
            else if (letra_patente.Equals("LH")) return "189";
            else if (letra_patente.Equals("LL")) return "192";
            else if (letra_patente.Equals("LR")) return "195";
            else if (letra_patente.Equals("LU")) return "198";
            else if (letra_patente.Equals("LY")) return "201";
            else if (letra_patente.Equals("NB")) return "204";
            else if (letra_patente.Equals("NE")) return "207";
            else if (letra_patente.Equals("NH")) return "210";
            else if (letra_patente.Equals("NL")) return "213";
            else if (letra_patente.Equals("NR")) return "216";
            else if (letra_patente.Equals("NU")) return "219";
            else if (letra_patente.Equals("NZ")) return "222";
            else if (letra_patente.Equals("PC")) return "225";
            else if (letra_patente.Equals("PF")) return "228";
            else if (letra_patente.Equals("PJ")) return "231";
            else if (letra_patente.Equals("PN")) return "234";
            else if (letra_patente.Equals("PT")) return "237";
            else if (letra_patente.Equals("PX")) return "240";
            else if (letra_patente.Equals("NX")) return "243";
            else if (letra_patente.Equals("RC")) return "246";
            else if (letra_patente.Equals("RF")) return "249";
            else if (letra_patente.Equals("RJ")) return "252";
            else if (letra_patente.Equals("RN")) return "255";
            else if (letra_patente.Equals("RS")) return "258";
            else if (letra_patente.Equals("RV")) return "261";
            else if (letra_patente.Equals("RZ")) return "264";
            else if (letra_patente.Equals("SB")) return "267";
            else if (letra_patente.Equals("SE")) return "270";
            else if (letra_patente.Equals("SH")) return "273";
            else if (letra_patente.Equals("SL")) return "276";
            else if (letra_patente.Equals("SR")) return "279";
            else if (letra_patente.Equals("SU")) return "282";
            else if (letra_patente.Equals("SY")) return "285";
            else if (letra_patente.Equals("TB")) return "288";
            else if (letra_patente.Equals("TE")) return "291";
            else if (letra_patente.Equals("TH")) return "294";
            else if (letra_patente.Equals("TL")) return "297";
            else if (letra_patente.Equals("TR")) return "300";
            else if (letra_patente.Equals("TU")) return "303";
            else if (letra_patente.Equals("TY")) return "306";
            else if (letra_patente.Equals("UB")) return "309";
            else if (letra_patente.Equals("UE")) return "312";
            else if (letra_patente.Equals("UH")) return "315";
            else if (letra_patente.Equals("UL")) return "318";
            else if (letra_patente.Equals("UR")) return "321";
            else if (letra_patente.Equals("UU")) return "324";
            else if (letra_patente.Equals("UY")) return "327";
            else if (letra_patente.Equals("VB")) return "330";
            else if (letra_patente.Equals("VE")) return "333";
            else if (letra_patente.Equals("VH")) return "336";
            else if (letra_patente.Equals("VL")) return "339";
            else if (letra_patente.Equals("VR")) return "342";
            else if (letra_patente.Equals("VU")) return "345";
            else if (letra_patente.Equals("VY")) return "348";
            else if (letra_patente.Equals("XB")) return "351";
            else if (letra_patente.Equals("XE")) return "354";
            else if (letra_patente.Equals("XH")) return "357";
            else if (letra_patente.Equals("XL")) return "360";
            else if (letra_patente.Equals("XP")) return "363";
            else if (letra_patente.Equals("XS")) return "366";
            else if (letra_patente.Equals("XV")) return "369";
            else if (letra_patente.Equals("XZ")) return "372";
            else if (letra_patente.Equals("JA")) return "375";
            else if (letra_patente.Equals("JD")) return "378";
            else if (letra_patente.Equals("YD")) return "381";
            else if (letra_patente.Equals("YG")) return "384";
            else if (letra_patente.Equals("YK")) return "387";
            else if (letra_patente.Equals("YP")) return "390";
            else if (letra_patente.Equals("YT")) return "393";
            else if (letra_patente.Equals("YX")) return "396";
            else if (letra_patente.Equals("ZA")) return "399";
            else if (letra_patente.Equals("ZD")) return "402";
            else if (letra_patente.Equals("ZG")) return "405";
            else if (letra_patente.Equals("ZJ")) return "408";
            else if (letra_patente.Equals("JF")) return "411";
            else if (letra_patente.Equals("ZN")) return "414";
            else if (letra_patente.Equals("ZS")) return "417";
            else if (letra_patente.Equals("ZV")) return "420";
            else if (letra_patente.Equals("ZZ")) return "423";
            else if (letra_patente.Equals("WC")) return "432";
            else if (letra_patente.Equals("WF")) return "435";
            else if (letra_patente.Equals("WJ")) return "438";
            else if (letra_patente.Equals("WN")) return "441";
            else if (letra_patente.Equals("WS")) return "444";
            else if (letra_patente.Equals("JJ")) return "447";
            else if (letra_patente.Equals("WW")) return "450";
            else if (letra_patente.Equals("WZ")) return "453";
            else if (letra_patente.Equals("XW")) return "456";
            else if (letra_patente.Equals("SW")) return "459";
            else if (letra_patente.Equals("NW")) return "462";
            else if (letra_patente.Equals("MZ")) return "465";
            else if (letra_patente.Equals("MV")) return "468";
            else if (letra_patente.Equals("MS")) return "471";
            else return "";
        }
    }
}
