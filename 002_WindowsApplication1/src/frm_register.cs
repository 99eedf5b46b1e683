/*
 * Handles product registration. The user types a numeric registration number, a letter field, a
 * digit field and three seven-character activation boxes. Typing a 10- or 14-digit number makes
 * txt_PAN_TextChanged fill the read-only txt_conval1 from a BasicAuth object. On OK, btn_ok_Click
 * checks the inputs, scrambles them and hands them to getHScramble2018 (exactly 10 digits) or
 * getnumericPart (other lengths); both derive three expected keys from txt_conval1 and compare
 * them with the activation boxes. A match writes a key file under regkey, creates a marker file,
 * sets cls_static flags, shows frm_sp and exits the process.
 */
using System;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.IO;
using System.Diagnostics;
using Microsoft.VisualBasic;
using App.Data;
namespace WindowsApplication1
{
    public partial class frm_register : Form
    {
        public frm_register()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes the register file in the startup folder when it exists, then calls
        /// frm_warning_new.bld; the File.Exists test skips the delete when there is no such file.
        /// </summary>
        private void btn_cancel_Click(object sender, EventArgs e)
        {
            if (File.Exists(Application.StartupPath + "\\register"))
            {
                File.Delete(Application.StartupPath + "\\register");
            }
            frm_warning_new.bld();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, focusing the box concerned:
        /// the number's range (only for 10 or 14 digits), then empty number, contact fields and
        /// activation boxes. Exactly 10 digits then goes to the 2018 routines; every other length,
        /// 14 included, goes to the short routines.
        /// </summary>
        private void btn_ok_Click(object sender, EventArgs e)
        {
            if (txt_PAN.Text.Trim().Length == 10)
            {
                if (Convert.ToDouble(txt_PAN.Text.Trim()) < 0111110110 || Convert.ToDouble(txt_PAN.Text.Trim()) > 9979999250)
                {
                    // MessageBox.Show with one argument offers only an OK button and its result is
                    // not read; the return below ends the click either way, so no key is checked
                    // for an out-of-range number.
                    DialogResult DR = MessageBox.Show("INCORRECT TRAN BUT STILL CONTINUE?\r");
                    txt_PAN.Focus();
                    return;
                }
            }

            if (txt_PAN.Text.Trim().Length == 14)
            {
                // Same range test for 14-digit numbers; lengths 11 to 13 skip both range tests and
                // go straight on to the emptiness checks.
                if (Convert.ToDouble(txt_PAN.Text.Trim()) < 01111106060019 || Convert.ToDouble(txt_PAN.Text.Trim()) > 99799992500009)
                {

                    DialogResult DR = MessageBox.Show("INCORRECT TRAN BUT STILL CONTINUE?\r");
                    bool bol_con = txt_PAN.Focus();
                    return;
                }

            }

            // The range tests only match lengths 10 and 14, so an empty box gets past them and is
            // caught here.
            if (txt_PAN.Text.Trim().Length == 0)
            {
                DialogResult DR = MessageBox.Show("PLEASE FILL TRAN FIELD!");
               bool bol_con=  txt_PAN.Focus();
                return;
            }

            // txt_conval2 takes letters and spaces only, through its KeyPress handler, and the
            // designer upper-cases it.
            if (txt_conval2.Text.Trim().Length == 0)
            {
                MessageBox.Show("PLEASE FILL TRAN FIELD!");
                bool bol_con = txt_conval2.Focus();
                return;
            }

            if (txt_conval3.Text.Trim().Length == 0)
            {
                DialogResult DR = MessageBox.Show("PLEASE FILL TRAN FIELD!");
                bool bol_con = txt_conval3.Focus();
                return;
            }

            // Each activation box is capped at seven upper-cased characters, the same count of
            // positions that generatingKeyGST2018 combines.
            if (txt_con1.Text.Trim().Length == 0)
            {
                MessageBox.Show("PLEASE FILL MERCHANT KEY FIELD!");
                bool bol_con = txt_con1.Focus();
                return;
            }

            if (txt_con2.Text.Trim().Length == 0)
            {
                DialogResult DR = MessageBox.Show("PLEASE FILL MERCHANT KEY FIELD!");
                bool bol_con = txt_con2.Focus();
                return;
            }

            if (txt_con3.Text.Trim().Length == 0)
            {
                DialogResult DR = MessageBox.Show("PLEASE FILL MERCHANT KEY FIELD!");
                bool bol_con = txt_con3.Focus();

                return;
            }

            string strConKey1 = null;
            string strConKey2 = null;
            string strConKey3 = null;
            // Both paths read txt_conval1, so they depend on txt_PAN_TextChanged having filled it
            // when the number reached 10 or 14 digits.
            if (txt_PAN.Text.Trim().Length == 10)
            {
               strConKey1 = getScramblekey2018(txt_PAN.Text, 7, 13);
               strConKey2 = getScramblekey2018(txt_conval2.Text, 7, 13);
               strConKey3 = getScramblekey2018(txt_conval3.Text, 7, 13);
               getHScramble2018(strConKey1, strConKey2, strConKey3);
            }
            else
            {
                // getScramblekeyShort keeps only the last two characters of its running key after
                // each digit (nine for a 19-character input), so these keys come out short.
                string strKEY1 = getScramblekeyShort(txt_PAN.Text, 7, 13);
                string strKEY2 = getScramblekeyShort(txt_conval2.Text, 7, 13);
                string strKEY3 = getScramblekeyShort(txt_conval3.Text, 7, 13);

                getnumericPart(strKEY1, strKEY2, strKEY3);
            }
        }

        /// <summary>
        /// Turns a string into a digit string, reading 1-based positions in order. A non-digit
        /// appends 7 % Asc(c) + keyno, which is 7 + keyno for any character code above 7, so with
        /// keyno 13 each letter or space appends 20. A digit d appends ModValue, keyno and the
        /// position when d % ModValue is zero, else d % ModValue + keyno. After each digit the
        /// running key is collapsed to its digit sum while longer than nine characters.
        /// </summary>
        public string getScramblekey2018(string strKeyvalue, int ModValue, int keyno)
        {
            int i = 0;
            String strfinalKey = "";
            string strOriginal = "";
            strOriginal = strKeyvalue;
            String strReamingKey = "";
            for (i = 1; i <= Strings.Len(strKeyvalue); i = i + 1)
            {
                if (Information.IsNumeric(Strings.Mid(strKeyvalue, i, 1)) == false)
                {
                    // The int is computed first and then concatenated as text: for A, 7 % 65 + 13
                    // appends 20.
                    strfinalKey = strfinalKey + (7 % Strings.Asc(Strings.Mid(strKeyvalue, i, 1)) + keyno);
                }
                else
                {
                    // With ModValue 7 this matches the digits 0 and 7; a 7 at position 3 appends
                    // 7, 13 and 3, giving 7133.
                    if (Convert.ToInt16(Strings.Mid(strKeyvalue, i, 1)) % ModValue == 0)
                    {
                        strfinalKey = strfinalKey.Trim() + ModValue.ToString() + keyno.ToString() + i.ToString();
                    }
                    else
                    {
                        // Example with 7 and 13: digit 5 appends 18, and digit 9 appends 15
                        // because 9 % 7 is 2.
                        strfinalKey = (strfinalKey.Trim() + (Convert.ToInt16(Strings.Mid(strKeyvalue, i, 1)) % ModValue + keyno)).ToString();

                    }
                    // The digit sum keeps the running key at nine characters or fewer. For 123456,
                    // the key after 5 is 1415161718 (ten digits), which sums to 35; then 6 appends
                    // 19, giving 3519.
                    while (strfinalKey.Length > 9)
                    {
                        int s = 0;
                        for (int j = 0; j <= strfinalKey.Length - 1; j = j + 1)
                        {
                            s += int.Parse(strfinalKey[j].ToString());
                        }
                        strfinalKey = s.ToString();
                    }
                    // A 19-character input prepends each collapsed key to the result, so every
                    // digit's state is kept, newest first. Any other length keeps only the last
                    // two characters, so 123456 yields 19.
                    if (strOriginal.Trim().Length == 19)
                    {
                        strReamingKey = strfinalKey + strReamingKey;
                    }
                    else if (Strings.Len(strfinalKey) > 2)
                    {
                        strReamingKey = Strings.Right(strfinalKey, 2);
                    }
                    else
                    {
                        strReamingKey = strfinalKey;
                    }
                }
            }
            // Only the digit branch sets strReamingKey, so an all-letter input returns the whole
            // unreduced running key (ABC gives 202020), and an empty input returns an empty
            // string.
            if (strReamingKey.Length == 0)
            {
                strReamingKey = strfinalKey;
            }
            return strReamingKey;
        }

        /// <summary>
        /// Derives the three expected keys for a 10-digit number. The string that Holder015.avl
        /// returns for txt_conval1 is cut at positions 1, 11 and 21 into pieces of 10, 10 and 7
        /// characters. Each piece is scrambled and then combined, position by position, with the
        /// matching scrambled user input through generatingKeyGST2018.
        /// </summary>
        public void getHScramble2018(string scdKey1, string scdKey2, string scdKey3)
        {
            string strEncData = "";
            strEncData = Holder015.avl(this, txt_conval1.Text);
            String strHashKey1 = Strings.Mid(strEncData, 1, 10);
            String strHashKey2 = Strings.Mid(strEncData, 11, 10);
            // Strings.Mid returns a shorter or empty piece when the source ends before the
            // requested start or length.
            String strHashKey3 = Strings.Mid(strEncData, 21, 7);
            strHashKey1 = getScramblekey2018(strHashKey1, 7, 13);
            strHashKey2 = getScramblekey2018(strHashKey2, 7, 13);
            strHashKey3 = getScramblekey2018(strHashKey3, 7, 13);
            string strGet1 = "";
            string strGet2 = "";
            string strGet3 = "";
            strGet1 = generatingKeyGST2018(strHashKey1, scdKey1);
            strGet2 = generatingKeyGST2018(strHashKey2, scdKey2);
            strGet3 = generatingKeyGST2018(strHashKey3, scdKey3);

            String skey1 = strGet1;
            String skey2 = strGet2;
            String skey3 = strGet3;

            // Because of this nesting, INVALID KEY appears only when all three computed keys are
            // non-empty and a box differs; if any computed key is empty the method returns without
            // a message.
            if (skey1 != "")
            {
                if (skey2 != "")
                {
                    if (skey3 != "")
                    {
                        // The comparison is exact and case-sensitive against the raw box text,
                        // with no trimming.
                        if (skey1 == txt_con1.Text)
                        {
                            if (skey2 == txt_con2.Text)
                            {
                                if (skey3 == txt_con3.Text)
                                {
                                    string strPath = "";
                                    // The folder is created the first time only; WriteAllText
                                    // below needs it to exist.
                                    if (!Directory.Exists(Application.StartupPath + @"\regkey"))
                                    {
                                        DirectoryInfo dirInfo = Directory.CreateDirectory(Application.StartupPath + @"\regkey");
                                    }

                                   // The ranges are tested in order, and the first that holds
                                   // picks the file name; a number matching none of them uses
                                   // r5.key.
                                   if (Convert.ToDouble(txt_PAN.Text) >= 0111110110 && Convert.ToDouble(txt_PAN.Text) < 11110110060)
                                    {
                                        strPath = Application.StartupPath + @"\regkey\r1.key";
                                    }
                                   else if (Convert.ToDouble(txt_PAN.Text) >= 111110110060 && Convert.ToDouble(txt_PAN.Text) < 1111110110060)
                                   {
                                       strPath = Application.StartupPath + @"\regkey\r2.key";
                                   }
                                   else if (Convert.ToDouble(txt_PAN.Text) >= 01111106060 && Convert.ToDouble(txt_PAN.Text) < 011110110060)
                                   {
                                       strPath = Application.StartupPath + @"\regkey\r3.key";
                                   }
                                   else if (Convert.ToDouble(txt_PAN.Text) >= 0111110110060 && Convert.ToDouble(txt_PAN.Text) < 2111110110000)
                                    {
                                        strPath = Application.StartupPath + @"\regkey\r4.key";
                                    }
                                    else
                                    {
                                        strPath = Application.StartupPath + @"\regkey\r5.key";
                                    }

                                    // A failed delete is swallowed; WriteAllText below replaces
                                    // the file's contents in any case.
                                    if (File.Exists(strPath))
                                    {
                                        try
                                        {
                                            File.Delete(strPath);
                                        }
                                        catch (Exception e)
                                        { }
                                    }
                                    String text = null;
                                    // Key file layout: three lines, each ended by a carriage
                                    // return, each holding three fields joined by |. The lines are
                                    // the user's inputs, the scrambled hash pieces and the
                                    // accepted keys.
                                    text = txt_PAN.Text + "|" + txt_conval2.Text + "|" + txt_conval3.Text + "\r";
                                    text = text + strHashKey1 + "|" + strHashKey2 + "|" + strHashKey3 + "\r";
                                    text = text + skey1 + "|" + skey2 + "|" + skey3 + "\r";
                                    File.WriteAllText(strPath, text);
                                    // Hiding first keeps this form off screen while frm_sp is
                                    // shown modally.
                                    this.Hide();
                                    // The number's range decides which marker file is created and
                                    // how many cls_static year flags are set: AR with two flags,
                                    // or ARA1 with four.
                                    if (Convert.ToDouble(txt_PAN.Text) >= 0111110110 && Convert.ToDouble(txt_PAN.Text) < 011110110060)
                                    {
                                        if (!File.Exists(Application.StartupPath + "\\AR"))
                                        {
                                            FileStream FS = File.Create(Application.StartupPath + "\\AR");
                                        }
                                        cls_static.IsRegisteredIn2014 = true;
                                        cls_static.IsRegisteredIn2015 = true;

                                    }
                                    else
                                    {

                                        if (!File.Exists(Application.StartupPath + "\\ARA1"))
                                        {
                                            FileStream FS = File.Create(Application.StartupPath + "\\ARA1");
                                        }
                                        cls_static.IsRegisteredIn2014 = true;
                                        cls_static.IsRegisteredIn2015 = true;
                                        cls_static.IsRegisteredIn2016 = true;
                                        cls_static.IsRegisteredIn2017 = true;
                                    }

                                    // frm_sp runs modally; when it closes, Environment.Exit ends
                                    // the whole process, so the return after it is not reached.
                                    DialogResult DR_sp = new frm_sp().ShowDialog();

                                    Environment.Exit(0);
                                    return;
                                }

                            }
                        }
                        DialogResult DR = MessageBox.Show("INVALID KEY");
                    }
                }
            }
        }


        /// <summary>
        /// Combines the first seven characters of both strings pairwise through
        /// getFirstGeneratedKey2018 in mode 1 and joins the seven results. Positions past either
        /// string's end come from Strings.Mid as empty strings.
        /// </summary>
        public string generatingKeyGST2018(string str1, string str2)
        {
            string str11 = null;
            string str12 = null;
            string str13 = null;
            string str21 = null;
            string str22 = null;
            string str23 = null;
            string str31 = null;

            str11 = getFirstGeneratedKey2018(Strings.Mid(str1, 1, 1), Strings.Mid(str2, 1, 1), 1);
            str12 = getFirstGeneratedKey2018(Strings.Mid(str1, 2, 1), Strings.Mid(str2, 2, 1), 1);
            str13 = getFirstGeneratedKey2018(Strings.Mid(str1, 3, 1), Strings.Mid(str2, 3, 1), 1);
            str21 = getFirstGeneratedKey2018(Strings.Mid(str1, 4, 1), Strings.Mid(str2, 4, 1), 1);
            str22 = getFirstGeneratedKey2018(Strings.Mid(str1, 5, 1), Strings.Mid(str2, 5, 1), 1);
            str23 = getFirstGeneratedKey2018(Strings.Mid(str1, 6, 1), Strings.Mid(str2, 6, 1), 1);
            str31 = getFirstGeneratedKey2018(Strings.Mid(str1, 7, 1), Strings.Mid(str2, 7, 1), 1);

            return (Convert.ToString(str11) + str12 + str13 + str21 + str22 + str23 + str31);
        }

        /// <summary>
        /// Combines two single characters according to their kinds. Two non-digits add their
        /// character codes and subtract 64. Two digits add their values. A digit then a non-digit
        /// scrambles the second. A non-digit then a digit multiplies the digit by the first's code
        /// and divides by 100. In modes 0 and 1, a numeric result is then turned into the character
        /// whose code is 64 plus that number.
        /// </summary>
        public string getFirstGeneratedKey2018(string str1, string str2, int i = 0)
        {
            string strtstResults = null;
            string sss = null;
            if (!Information.IsNumeric(str1) && !Information.IsNumeric(str2))
            {
                sss = Convert.ToString(Strings.Chr((Strings.Asc(str1) + Strings.Asc(str2)) - 64));
            }
            else if (Information.IsNumeric(str1) == true && Information.IsNumeric(str2) == true)
            {
                sss = Convert.ToString(Conversion.Val(str1) + Conversion.Val(str2));
                // Two single digits sum to at most 18, so this loop does not run for one-character
                // inputs; for longer sums it keeps adding the first two digits until at most two
                // remain.
                while (Strings.Len(sss.Trim()) > 2)
                {
                    sss = (Convert.ToDouble(Strings.Mid(sss, 1, 1)) + Convert.ToDouble(Strings.Mid(sss, 2, 1))).ToString();
                }
            }
            else if (Information.IsNumeric(str1) == true && Information.IsNumeric(str2) == false)
            {
                sss = getScramblekey2018(str2, 7, 13);
            }
            else if (Information.IsNumeric(str1) == false && Information.IsNumeric(str2) == true)
            {
                // Val returns a double, so this is not integer division and can leave a fraction:
                // 5 with A gives 5 * 65 / 100 = 3.25.
                sss = Convert.ToDouble((Conversion.Val(str2) * Strings.Asc(str1)) / 100).ToString();
            }

            if (i == 0 || i == 1)
            {
                if (Information.IsNumeric(sss))
                {
                    // Example: digits 3 and 4 give 7, mapped to G (code 71); 7 and 8 give 15,
                    // mapped to O; 0 and 0 give 0, mapped to @.
                    strtstResults = Convert.ToString(Strings.Chr(64 + Convert.ToInt16(sss)));
                }
                else
                {
                    strtstResults = sss;
                }
            }
            else
            {
                strtstResults = sss;
            }
            return strtstResults;
        }

        /// <summary>
        /// Short variant of getScramblekey2018. Each digit d appends d % ModValue + keyno, with no
        /// special case for multiples of ModValue, and the running key is then cut to its last two
        /// characters (nine for a 19-character input) rather than digit-summed. Non-digits append
        /// 20 with keyno 13 and are not cut until the next digit, so trailing letters lengthen the
        /// result. Example: 123 goes 14, 1415 cut to 15, 1516 cut to 16.
        /// </summary>
        private string getScramblekeyShort(string strKeyvalue, int ModValue, int keyno)
        {
            int i = 0;
            string strfinalKey = "";
            string strOriginal = "";
            strOriginal = strKeyvalue;
            for (i = 1; i <= Strings.Len(strKeyvalue); i = i + 1)
            {
                if (Information.IsNumeric(Strings.Mid(strKeyvalue, i, 1)) == false)
                {
                    strfinalKey = strfinalKey + (7 % Strings.Asc(Strings.Mid(strKeyvalue, i, 1)) + keyno);
                }
                else
                {
                    strfinalKey = (strfinalKey.Trim() + (Convert.ToInt16(Strings.Mid(strKeyvalue, i, 1)) % ModValue + keyno).ToString()).ToString();
                    if (strOriginal.Trim().Length == 19)
                    {
                        strfinalKey = Strings.Len(strfinalKey) > 9 ? Strings.Right(strfinalKey, 9) : strfinalKey;
                    }
                    else
                    {
                        strfinalKey = Strings.Len(strfinalKey) > 2 ? Strings.Right(strfinalKey, 2) : strfinalKey;
                    }
                }
            }
            return strfinalKey;
        }

        /// <summary>
        /// Uses the same character-kind rules as getFirstGeneratedKey2018, except that two digits
        /// whose sum is one character long become 1. The number-to-letter mapping applies only in
        /// modes 0 and 2; generatingKey passes 1, so its parts stay raw numbers or text.
        /// </summary>
        private string generatingKeyPart(string str1, string str2, int i)
        {
            string strTextresult = null;
            string sss = null;

            if (Information.IsNumeric(str1) == false && Information.IsNumeric(str2) == false)
            {
                sss = Convert.ToString(Strings.Chr((Strings.Asc(str1) + Strings.Asc(str2)) - 64));
            }
            else if (Information.IsNumeric(str1) == true && Information.IsNumeric(str2) == true)
            {
                sss = Convert.ToString(Conversion.Val(str1) + Conversion.Val(str2));
                // Example: 3 and 4 sum to 7, a single character, so the part becomes 1; 9 and 8
                // give 17, which is kept.
                if (Strings.Len(sss.Trim()) == 1)
                {
                    sss = "1";
                }
            }
            else if (Information.IsNumeric(str1) == true && Information.IsNumeric(str2) == false)
            {
                sss = getScramblekeyShort(str2, 7, 13);
            }
            else if (Information.IsNumeric(str1) == false && Information.IsNumeric(str2) == true)
            {
                sss = Convert.ToDouble((Conversion.Val(str2) * Strings.Asc(str1)) / 100).ToString();
            }
            if (i == 0 || i == 2)
            {
                if (Information.IsNumeric(sss))
                {
                    strTextresult = Convert.ToString(Strings.Chr(64 + Convert.ToInt16(sss)));
                }
                else
                {
                    strTextresult = sss;
                }
            }
            else
            {
                strTextresult = sss;
            }
            return strTextresult;
        }

        /// <summary>
        /// Pairs the first six characters of both strings through generatingKeyPart in mode 1 and
        /// concatenates the parts, so the key's length depends on how many characters each part
        /// yields.
        /// </summary>
        private string generatingKey(string str1, string str2)
        {
            string sss11 = null;
            string sss12 = null;
            string sss21 = null;
            string sss22 = null;
            string sss13 = null;
            string sss23 = null;

            sss11 = generatingKeyPart(Strings.Mid(str1, 1, 1), Strings.Mid(str2, 1, 1), 1);
            sss12 = generatingKeyPart(Strings.Mid(str1, 2, 1), Strings.Mid(str2, 2, 1), 1);

            sss13 = generatingKeyPart(Strings.Mid(str1, 3, 1), Strings.Mid(str2, 3, 1), 1);
            sss21 = generatingKeyPart(Strings.Mid(str1, 4, 1), Strings.Mid(str2, 4, 1), 1);

            sss22 = generatingKeyPart(Strings.Mid(str1, 5, 1), Strings.Mid(str2, 5, 1), 1);
            sss23 = generatingKeyPart(Strings.Mid(str1, 6, 1), Strings.Mid(str2, 6, 1), 1);

            return (Convert.ToString(sss11) + sss12 + sss13 + sss21 + sss22 + sss23);

        }

        /// <summary>
        /// Variant of generatingKeyPart whose non-digit-then-digit case truncates with
        /// Conversion.Int, so 5 with A gives 3 rather than 3.25.
        /// </summary>
        private string generatingKeypr(string str1, string str2, int i)
        {
            string strTextresult = null;
            string sss = null;
            string strPart = null;

            if (Information.IsNumeric(str1) == false && Information.IsNumeric(str2) == false)
            {
                sss = Convert.ToString(Strings.Chr((Strings.Asc(str1) + Strings.Asc(str2)) - 64));
            }
            else if (Information.IsNumeric(str1) == true && Information.IsNumeric(str2) == true)
            {
                sss = Convert.ToString(Conversion.Val(str1) + Conversion.Val(str2));
                if (Strings.Len(sss.Trim()) == 1)
                {
                    sss = (Conversion.Val(Strings.Mid(strPart, 1, 1)) + Conversion.Val(Strings.Mid(strPart, 2, 1))).ToString();
                }
            }
            else if (Information.IsNumeric(str1) == true && Information.IsNumeric(str2) == false)
            {
                sss = getScramblekeyShort(str2, 7, 13);
            }

            else if (Information.IsNumeric(str1) == false && Information.IsNumeric(str2) == true)
            {
                sss = (Conversion.Int((Conversion.Val(str2) * Strings.Asc(str1)) / 100)).ToString();
            }
            if (i == 0 || i == 2)
            {
                if (Information.IsNumeric(sss))
                {
                    strTextresult = Strings.Chr(64 + Convert.ToInt16(sss)).ToString();
                }
                else
                {
                    strTextresult = sss;
                }
            }
            else
            {
                strTextresult = sss;
            }
            return strTextresult;
        }

        /// <summary>
        /// Maps a single digit character to a letter through a fixed table; any other input, longer
        /// strings included, leaves the result null.
        /// </summary>
        private string scramble(string strchrvalue)
        {
            string outputChar = null;
            string UPassword = Strings.UCase(strchrvalue);
            switch (UPassword)
            {
                case "1":
                    outputChar = "S";
                    break;
                case "2":
                    outputChar = "A";
                    break;
                case "3":
                    outputChar = "L";
                    break;
                case "4":
                    outputChar = "A";
                    break;
                case "5":
                    outputChar = "R";
                    break;
                case "6":
                    outputChar = "Y";
                    break;
                case "7":
                    outputChar = "Q";
                    break;
                case "8":
                    outputChar = "A";
                    break;
                case "9":
                    outputChar = "R";
                    break;
                case "0":
                    outputChar = "T";
                    break;
            }
            return outputChar;
        }

        /// <summary>
        /// Transforms the text with Holder165.bhv, then visits positions from 1 upward and replaces
        /// every occurrence of that position's character with its getNumber value. The length is
        /// read again on each pass, and letters from J onward become two digits, so later positions
        /// index the already changed text. Example: AB becomes 1B, then 12; JA becomes 10A, the 0
        /// maps to itself, then 101.
        /// </summary>
        public string fnTextToNumber(string strText)
        {
            strText = Holder165.bhv(this, strText);
            int i = 0;

            for (i = 1; i <= Strings.Len(strText); i++)
            {
                strText = strText.Replace(Strings.Mid(strText, i, 1), getNumber(Strings.Mid(strText, i, 1)).ToString());
            }

            return strText;
        }

        /// <summary>
        /// Letters A to Z map to 1 to 26. Any other string goes to Convert.ToInt16, which returns a
        /// digit's own value and throws FormatException for lowercase letters, punctuation or an
        /// empty string.
        /// </summary>
        public int getNumber(string strChr)
        {
            int d = 0;

            switch (strChr)
            {
                case "A":
                    d = 1;
                    break;
                case "B":
                    d = 2;
                    break;
                case "C":
                    d = 3;
                    break;
                case "D":
                    d = 4;
                    break;
                case "E":
                    d = 5;
                    break;
                case "F":
                    d = 6;
                    break;
                case "G":
                    d = 7;
                    break;
                case "H":
                    d = 8;
                    break;
                case "I":
                    d = 9;
                    break;
                case "J":
                    d = 10;
                    break;
                case "K":
                    d = 11;
                    break;
                case "L":
                    d = 12;
                    break;
                case "M":
                    d = 13;
                    break;
                case "N":
                    d = 14;
                    break;
                case "O":
                    d = 15;
                    break;
                case "P":
                    d = 16;
                    break;
                case "Q":
                    d = 17;
                    break;
                case "R":
                    d = 18;
                    break;
                case "S":
                    d = 19;
                    break;
                case "T":
                    d = 20;
                    break;
                case "U":
                    d = 21;
                    break;
                case "V":
                    d = 22;
                    break;
                case "W":
                    d = 23;
                    break;
                case "X":
                    d = 24;
                    break;
                case "Y":
                    d = 25;
                    break;
                case "Z":
                    d = 26;
                    break;
                default:
                    d = Convert.ToInt16(strChr);
                    break;
            }

            return d;
        }

        /// <summary>
        /// Short-path counterpart of getHScramble2018. It takes the string from Holder165.bhv over
        /// txt_conval1, cuts pieces at positions 1, 11 and 21 (lengths 10, 10 and 7) and scrambles
        /// each with getScramblekeyShort. It then pairs each piece with the user's scrambled input
        /// through generatingKey and compares the three results with the boxes. No emptiness checks
        /// guard the comparison, so any mismatch reaches INVALID KEY.
        /// </summary>
        private void getnumericPart(string scdKey1, string scdKey2, string scdKey3)
        {
            string skey1 = null;
            string skey2 = null;
            string skey3 = null;

            string strEncData = Holder165.bhv(this, txt_conval1.Text);
            String strHashKey1 = Strings.Mid(strEncData, 1, 10);
            String strHashKey2 = Strings.Mid(strEncData, 11, 10);
            String strHashKey3 = Strings.Mid(strEncData, 21, 7);

            strHashKey1 = getScramblekeyShort(strHashKey1, 7, 13);
            strHashKey2 = getScramblekeyShort(strHashKey2, 7, 13);
            strHashKey3 = getScramblekeyShort(strHashKey3, 7, 13);

            skey1 = generatingKey(strHashKey1, scdKey1);
            skey2 = generatingKey(strHashKey2, scdKey2);
            skey3 = generatingKey(strHashKey3, scdKey3);

            if (txt_con1.Text == skey1)
            {
                if (txt_con2.Text == skey2)
                {
                    if (txt_con3.Text == skey3)
                    {
                        string strPath = "";
                        if (!Directory.Exists(Application.StartupPath + @"\regkey"))
                        {
                            DirectoryInfo dirInfo = Directory.CreateDirectory(Application.StartupPath + @"\regkey");
                        }

                        // The same first-match selection of a key file name as in
                        // getHScramble2018, with its own bounds; a number matching none of them
                        // uses r5.key.
                        if (Convert.ToDouble(txt_PAN.Text) >= 111110110 && Convert.ToDouble(txt_PAN.Text) < 011110110060)
                        {
                            strPath = Application.StartupPath + @"\regkey\r1.key";
                        }
                        else if (Convert.ToDouble(txt_PAN.Text) >= 01111106060 && Convert.ToDouble(txt_PAN.Text) < 01111106060060)
                        {
                            strPath = Application.StartupPath + @"\regkey\r2.key";
                        }
                        else if (Convert.ToDouble(txt_PAN.Text) >= 11111010606 && Convert.ToDouble(txt_PAN.Text) < 99111106060)
                        {
                            strPath = Application.StartupPath + @"\regkey\r3.key";
                        }
                        else if (Convert.ToDouble(txt_PAN.Text) >= 19911106060 && Convert.ToDouble(txt_PAN.Text) < 11111060400)
                        {
                            strPath = Application.StartupPath + @"\regkey\r4.key";
                        }
                        else
                        {
                            strPath = Application.StartupPath + @"\regkey\r5.key";
                        }

                        if (File.Exists(strPath))
                        {
                            try
                            {
                                File.Delete(strPath);
                            }
                            catch (Exception e)
                            { }
                        }
                        // The same three-line, pipe-separated layout as in getHScramble2018,
                        // filled with the short-path values.
                        String text = null;
                        text = txt_PAN.Text + "|" + txt_conval2.Text + "|" + txt_conval3.Text + "\r";
                        text = text + strHashKey1 + "|" + strHashKey2 + "|" + strHashKey3 + "\r";
                        text = text + skey1 + "|" + skey2 + "|" + skey3 + "\r";
                        File.WriteAllText(strPath, text);
                        this.Hide();
                        // A separate range here chooses between the AR and ARA1 markers, and so
                        // between setting two or four cls_static flags.
                        if (Convert.ToDouble(txt_PAN.Text) >= 414460700894 && Convert.ToDouble(txt_PAN.Text) < 414460800634)
                        {
                            if (!File.Exists(Application.StartupPath + "\\AR"))
                            {
                                FileStream FS = File.Create(Application.StartupPath + "\\AR");
                            }
                            cls_static.IsRegisteredIn2014 = true;
                            cls_static.IsRegisteredIn2015 = true;

                        }
                        else
                        {

                            if (!File.Exists(Application.StartupPath + "\\ARA1"))
                            {
                                File.Create(Application.StartupPath + "\\ARA1");
                            }
                            cls_static.IsRegisteredIn2014 = true;
                            cls_static.IsRegisteredIn2015 = true;
                            cls_static.IsRegisteredIn2016 = true;
                            cls_static.IsRegisteredIn2017 = true;
                        }

                        // As on the 10-digit path, the process exits once frm_sp closes.
                        DialogResult DR_sp = new frm_sp().ShowDialog();

                        Environment.Exit(0);
                        return;
                    }
                }
            }
            // Reached when any box differs from its computed key, because a full match exits the
            // process before this line.
            DialogResult DR = MessageBox.Show("INVALID KEY");
        }

        /// <summary>
        /// Right-pads with zeros to 16 characters, or cuts to the first 16: ABC gives ABC followed
        /// by thirteen zeros. Strings.Len counts null as 0, so null yields sixteen zeros.
        /// </summary>
        public string makeString16Charlong(string strValue1)
        {
            string strResult = null;
            string strPad = null;
            strPad = "0000000000000000";
            if (Strings.Len(strValue1) < 16)
            {
                strResult = strValue1 + Strings.Left(strPad, 16 - Strings.Len(strValue1));
            }
            else
            {
                strResult = Strings.Left(strValue1, 16);
            }
            return strResult;
        }

        /// <summary>
        /// Same as makeString16Charlong, with a width of 22 characters.
        /// </summary>
        public string makeString22Charlong(string strValue1)
        {
            string strResult = null;
            string strPad = null;
            strPad = "0000000000000000000000";
            if (Strings.Len(strValue1) < 22)
            {
                strResult = strValue1 + Strings.Left(strPad, 22 - Strings.Len(strValue1));
            }
            else
            {
                strResult = Strings.Left(strValue1, 22);
            }
            return strResult;
        }

        /// <summary>
        /// The designer wires this handler, but it is empty, so txt_conval1 is filled only by
        /// txt_PAN_TextChanged.
        /// </summary>
        private void frm_register_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Lets only digits and control keys such as Backspace through; the filter acts on typed
        /// characters only.
        /// </summary>
        private void txt_PAN_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar))
            {
                if (!char.IsDigit(e.KeyChar))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Allows letters, spaces and control keys; setting Handled drops every other character.
        /// </summary>
        private void txt_conval2_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = (!char.IsLetter(e.KeyChar) && (e.KeyChar != ' ')) && !char.IsControl(e.KeyChar);
        }

        /// <summary>
        /// Digits and control keys only, as for txt_PAN.
        /// </summary>
        private void txt_conval3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar))
            {
                if (!char.IsDigit(e.KeyChar))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Deletes the register file, hides this form and opens Form2 modally. If ShowDialog
        /// returns, IsDemo is cleared and this form is shown again.
        /// </summary>
        private void btn_new_Click(object sender, EventArgs e)
        {
            if (File.Exists(Application.StartupPath + "\\register"))

            {
                File.Delete(Application.StartupPath + "\\register");
            }
            this.Hide();
            // Demo mode is set while the trial prompt is open; the prompt ends the program.
            cls_static.IsDemo = true;
            DialogResult DR = new Form2().ShowDialog();


            cls_static.IsDemo = false;
            base.Show();
        }

        /// <summary>
        /// Process.Start hands the address to the system's default handler.
        /// </summary>
        private void lblshw_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.tds-vendor.example");
        }

        private void lblbuy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.reseller-store.example");
        }

        /// <summary>
        /// Runs on every edit, but acts only when the trimmed text is exactly 10 or 14 characters
        /// long; it then fetches the string for the read-only txt_conval1. The number's range picks
        /// Express.BasicAuth or ExtExpress.BasicAuth, each built with a fixed one-element path
        /// array. Any exception from that object is swallowed and leaves get_param empty, which
        /// leads to INVALID PROCESS and a call to frm_warning_new.bld.
        /// </summary>
        private void txt_PAN_TextChanged(object sender, EventArgs e)
        {


            if (txt_PAN.Text.Trim().Length == 10 || txt_PAN.Text.Trim().Length == 14)

            {
                if (Convert.ToDouble(txt_PAN.Text) >= 314460700894 && Convert.ToDouble(txt_PAN.Text) < 314460700064)
                {
                    string[] st = { "C:\\Program Files\\Zentara\\register" };

                    string get_param = "";

                    try
                    {
                        Express.BasicAuth obj = new Express.BasicAuth(st);
                        get_param = obj.getHashType();


                    }
                    catch (System.Exception e1)
                    {


                    }



                    // An empty result leaves txt_conval1 unchanged; this branch returns early,
                    // while the other branch gets the same effect through its else.
                    if (get_param.Length == 0)
                    {

                        DialogResult DR = MessageBox.Show("INVALID PROCESS.");
                        frm_warning_new.bld();
                        return;
                    }
                    txt_conval1.Text = get_param;
                }
                else
                {



                    string[] st = { "C:\\Program Files\\Zentara\\register" };

                    string get_param = "";

                    try
                    {
                        ExtExpress.BasicAuth obj = new ExtExpress.BasicAuth(st);
                        get_param = obj.getHashType();



                    }
                    catch (System.Exception e1)
                    {


                    }




                    if (get_param.Length == 0)
                    {

                        MessageBox.Show("INVALID PROCESS.");
                        frm_warning_new.bld();


                    }
                    else
                    {
                        txt_conval1.Text = get_param;
                    }
                }
            }
        }
    }
}
