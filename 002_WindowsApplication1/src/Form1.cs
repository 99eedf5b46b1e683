/*
 * Form1 holds helpers behind a Windows Forms window: a day count built from dates stored in the
 * settings DataSet, two routines that cut fixed slices out of a string, and a connectivity check
 * that can fall back to downloading a file. GetRemainingDays reads only settingsData, so that
 * DataSet must already hold the expected table, row and columns when it is called.
 * CheckInternetAndUpdate pings a host first. When the resulting flag is false, it sets up TLS 1.2
 * and a proxy, starts a background download through DownloadManager, waits with bounded polling,
 * and sets the flag from whether the target file then exists. The table indexes, column names,
 * compared literals, counts and limits all come from ConfigValues.zx and StringTable.aan calls.
 */
using App.Data;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using WebtelDownload;
using WebtelDownload.Core;
using WebtelDownload.Core.Extensions;
using WebtelDownload.Ext.Protocols;

namespace WindowsApplication1
{
    public partial class Form1 : Form
    {
        #region
        private OpenFileDialog openFileDialog;
        private DataSet localData = new DataSet();
        /// <summary>
        /// Settings tables read by every lookup in GetRemainingDays. It must be assigned and filled
        /// before that call; otherwise indexing it throws instead of returning a value.
        /// </summary>
        private DataSet settingsData;
        HttpWebRequest request;
        HttpWebResponse response;
        Stream responseStream;
        private int readCount;
        private List<IExtension> extensions;
        private IContainer components;
        private Button exportButton;
        private Button importButton;
        private Button refreshButton;
        private DateTimePicker startDatePicker;
        private DateTimePicker endDatePicker;
        private DateTimePicker reportDatePicker;
        private Label firstLabel;
        private Label secondLabel;
        private Label thirdLabel;
        private Label fourthLabel;
        private PictureBox bannerPicture;
        private Label headerLabel;
        private PictureBox leftIconPicture;
        private PictureBox rightIconPicture;
        private PictureBox stepOnePicture;
        private PictureBox stepTwoPicture;
        private PictureBox stepThreePicture;
        private PictureBox stepFourPicture;
        private PictureBox stepFivePicture;
        private PictureBox stepSixPicture;
        private PictureBox stepSevenPicture;
        private PictureBox stepEightPicture;
        private PictureBox stepNinePicture;
        private PictureBox stepTenPicture;
        private PictureBox stepElevenPicture;
        private GroupBox optionsGroup;
        private Label detailLabel;
        private ProgressBar downloadProgress;
        private System.Windows.Forms.Timer checkTimer;
        private System.Windows.Forms.Timer checkTimer2;
        private System.Windows.Forms.Timer tickTimer;
        private LinkLabel helpLink;
        private LinkLabel websiteLink;
        private Label versionLabel;
        private Label copyrightLabel;

        public Form1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns today minus a date built from settings fields, in days. A past date gives a
        /// positive count and a future date a negative one. Both sides are midnight dates, so the
        /// double is always a whole number. The year comes from parsing a slice of the aan(228)
        /// value: sometimes two slices joined, sometimes the slice plus an offset. Month and day
        /// come from constants. Several blocks that are not else-linked can each assign ts, so the
        /// last matching one wins. If none matches, the method returns 0.
        /// </summary>
        private double GetRemainingDays()
        {
            // Zero-length span, returned as 0 days when no block below assigns ts.
            TimeSpan ts = new TimeSpan();
            // Outer gate compares a numeric slice of the aan(228) value with a threshold.
            // Convert.ToInt16 throws FormatException on non-digits and OverflowException outside
            // -32768..32767. Substring throws ArgumentOutOfRangeException when the value is too
            // short. Malformed settings therefore end the method with an exception, not a zero
            // result.
            if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9028)].Rows[ConfigValues.zx(9032)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9036), ConfigValues.zx(9040))) >= ConfigValues.zx(9044))
            {
                // Past the gate, a row whose aan(344) value differs from this literal runs the
                // first group of blocks and returns inside it. A row equal to the literal falls
                // through to the second group further down.
                if (settingsData.Tables[ConfigValues.zx(9048)].Rows[ConfigValues.zx(9052)][StringTable.aan(344)].ToString() != StringTable.aan(1753))
                {
                    // Every occurrence of the aan(2181) string is removed from the aan(284) value
                    // before parsing, so only the remaining characters must form a number. This
                    // block runs only when that number equals the constant.
                    if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9056)].Rows[ConfigValues.zx(9060)][StringTable.aan(284)].ToString().Replace(StringTable.aan(2181), "")) == ConfigValues.zx(9064))
                    {
                        // Date part only, so the subtraction yields whole days with no time-of-day
                        // fraction.
                        DateTime today = System.DateTime.Now.Date;
                        DateTime dt;
                        // Another slice of the same aan(228) value decides how the year is formed.
                        if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9068)].Rows[ConfigValues.zx(9072)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9076), ConfigValues.zx(9080))) == ConfigValues.zx(9084))
                        {
                            // The year here is the parsed slice plus a constant offset. A year
                            // outside 1..9999, or a month and day that do not form a real date,
                            // makes the DateTime constructor throw ArgumentOutOfRangeException.
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9088)].Rows[ConfigValues.zx(9092)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9096), ConfigValues.zx(9100))) + ConfigValues.zx(9104), ConfigValues.zx(9108), ConfigValues.zx(9112));
                        }
                        else if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9116)].Rows[ConfigValues.zx(9120)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9124), ConfigValues.zx(9128))) == ConfigValues.zx(9132))
                        {
                            // Three literal matches on aan(344) choose between two constant
                            // month/day pairs for the same parsed year.
                            if (settingsData.Tables[ConfigValues.zx(9136)].Rows[ConfigValues.zx(9140)][StringTable.aan(344)].ToString() == StringTable.aan(1732) || settingsData.Tables[ConfigValues.zx(9144)].Rows[ConfigValues.zx(9148)][StringTable.aan(344)].ToString() == StringTable.aan(1619) || settingsData.Tables[ConfigValues.zx(9152)].Rows[ConfigValues.zx(9156)][StringTable.aan(344)].ToString() == StringTable.aan(1753))
                            {
                                dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9160)].Rows[ConfigValues.zx(9164)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9168), ConfigValues.zx(9172))), ConfigValues.zx(9176), ConfigValues.zx(9180));
                            }
                            else
                            {
                                dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9184)].Rows[ConfigValues.zx(9188)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9192), ConfigValues.zx(9196))), ConfigValues.zx(9200), ConfigValues.zx(9204));
                            }
                        }
                        else
                        {
                            // Fallback when the slice matches neither tested value. It uses the
                            // plain parsed year with its own month and day constants.
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9208)].Rows[ConfigValues.zx(9212)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9216), ConfigValues.zx(9220))), ConfigValues.zx(9224), ConfigValues.zx(9228));
                        }
                        // Blocks further down may overwrite this span. Only the last block whose
                        // code matches decides what the return below sees.
                        ts = today - dt;
                    }
                    // The same cleaned aan(284) number is tested against another constant. The
                    // four tests are independent ifs, so a row takes whichever ones match, in
                    // order.
                    if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9232)].Rows[ConfigValues.zx(9236)][StringTable.aan(284)].ToString().Replace(StringTable.aan(2181), "")) == ConfigValues.zx(9240))
                    {
                        DateTime today = System.DateTime.Now.Date;
                        DateTime dt;
                        // Here the aan(344) match is checked first, and only then does the slice
                        // test pick the year form. This is the reverse of the order in the
                        // previous block.
                        if (settingsData.Tables[ConfigValues.zx(9244)].Rows[ConfigValues.zx(9248)][StringTable.aan(344)].ToString() == StringTable.aan(1732))
                        {
                            if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9252)].Rows[ConfigValues.zx(9256)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9260), ConfigValues.zx(9264))) == ConfigValues.zx(9268))
                            {
                                dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9272)].Rows[ConfigValues.zx(9276)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9280), ConfigValues.zx(9284))), ConfigValues.zx(9288), ConfigValues.zx(9292));
                            }
                            else if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9296)].Rows[ConfigValues.zx(9300)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9304), ConfigValues.zx(9308))) == ConfigValues.zx(9312))
                            {
                                // The offset year form again. It is reached only when aan(344)
                                // matched and the slice equals the second tested value.
                                dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9316)].Rows[ConfigValues.zx(9320)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9324), ConfigValues.zx(9328))) + ConfigValues.zx(9332), ConfigValues.zx(9336), ConfigValues.zx(9340));
                            }
                            else
                            {
                                dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9344)].Rows[ConfigValues.zx(9348)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9352), ConfigValues.zx(9356))), ConfigValues.zx(9360), ConfigValues.zx(9364));
                            }
                        }
                        else if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9368)].Rows[ConfigValues.zx(9372)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9376), ConfigValues.zx(9380))) == ConfigValues.zx(9384))
                        {
                            // Rows whose aan(344) value did not match can still get the offset
                            // year if the slice test succeeds.
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9388)].Rows[ConfigValues.zx(9392)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9396), ConfigValues.zx(9400))) + ConfigValues.zx(9404), ConfigValues.zx(9408), ConfigValues.zx(9412));
                        }
                        else
                        {
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9416)].Rows[ConfigValues.zx(9420)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9424), ConfigValues.zx(9428))), ConfigValues.zx(9432), ConfigValues.zx(9436));
                        }
                        ts = today - dt;
                    }
                    // This code builds the year from two slices of the same field joined as text,
                    // instead of from a single slice.
                    if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9440)].Rows[ConfigValues.zx(9444)][StringTable.aan(284)].ToString().Replace(StringTable.aan(2181), "")) == ConfigValues.zx(9448))
                    {
                        DateTime today = System.DateTime.Now.Date;
                        // The slices are joined as strings before parsing. For example, slices
                        // "20" and "24" give "2024", which parses to 2024. Substring with one
                        // argument takes everything from that index to the end. The joined text
                        // must still fit Int16 or parsing overflows.
                        DateTime dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9452)].Rows[ConfigValues.zx(9456)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9460), ConfigValues.zx(9464)) + settingsData.Tables[ConfigValues.zx(9468)].Rows[ConfigValues.zx(9472)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9476))), ConfigValues.zx(9480), ConfigValues.zx(9484));
                        ts = today - dt;
                    }
                    if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9488)].Rows[ConfigValues.zx(9492)][StringTable.aan(284)].ToString().Replace(StringTable.aan(2181), "")) == ConfigValues.zx(9496))
                    {
                        DateTime today = System.DateTime.Now.Date;
                        DateTime dt;
                        // The aan(390) value is lowercased before comparing, so this match ignores
                        // case. The slice test must also hold for this first branch to run.
                        if ((settingsData.Tables[ConfigValues.zx(9500)].Rows[ConfigValues.zx(9504)][StringTable.aan(390)].ToString().ToLower() == StringTable.aan(1785) || settingsData.Tables[ConfigValues.zx(9508)].Rows[ConfigValues.zx(9512)][StringTable.aan(390)].ToString().ToLower() == StringTable.aan(1788)) && Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9516)].Rows[ConfigValues.zx(9520)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9524), ConfigValues.zx(9528))) == ConfigValues.zx(9532))
                        {
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9536)].Rows[ConfigValues.zx(9540)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9544), ConfigValues.zx(9548)) + settingsData.Tables[ConfigValues.zx(9552)].Rows[ConfigValues.zx(9556)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9560))), ConfigValues.zx(9564), ConfigValues.zx(9568));
                        }
                        else if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9572)].Rows[ConfigValues.zx(9576)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9580), ConfigValues.zx(9584))) == ConfigValues.zx(9588) && settingsData.Tables[ConfigValues.zx(9592)].Rows[ConfigValues.zx(9596)][StringTable.aan(344)].ToString() == StringTable.aan(1612))
                        {
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9600)].Rows[ConfigValues.zx(9604)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9608), ConfigValues.zx(9612)) + settingsData.Tables[ConfigValues.zx(9616)].Rows[ConfigValues.zx(9620)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9624))), ConfigValues.zx(9628), ConfigValues.zx(9632));
                        }
                        else if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9636)].Rows[ConfigValues.zx(9640)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9644), ConfigValues.zx(9648))) == ConfigValues.zx(9652))
                        {
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9656)].Rows[ConfigValues.zx(9660)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9664), ConfigValues.zx(9668)) + settingsData.Tables[ConfigValues.zx(9672)].Rows[ConfigValues.zx(9676)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9680))), ConfigValues.zx(9684), ConfigValues.zx(9688));
                        }
                        else if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9692)].Rows[ConfigValues.zx(9696)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9700), ConfigValues.zx(9704))) == ConfigValues.zx(9708))
                        {
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9712)].Rows[ConfigValues.zx(9716)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9720), ConfigValues.zx(9724)) + settingsData.Tables[ConfigValues.zx(9728)].Rows[ConfigValues.zx(9732)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9736))), ConfigValues.zx(9740), ConfigValues.zx(9744));
                        }
                        else
                        {
                            // Fallback for the joined-year form when no slice value matched. It
                            // uses its own month and day constants.
                            dt = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9748)].Rows[ConfigValues.zx(9752)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9756), ConfigValues.zx(9760)) + settingsData.Tables[ConfigValues.zx(9764)].Rows[ConfigValues.zx(9768)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9772))), ConfigValues.zx(9776), ConfigValues.zx(9780));
                        }
                        ts = today - dt;
                    }
                    // Returning here keeps the second group below from running for rows that
                    // passed both gates, even if none of the four codes matched. In that case the
                    // result is 0.
                    return ts.TotalDays;
                }
            }
            // Second group: reached when the outer threshold fails, or when aan(344) equals the
            // excluded literal. It repeats the four-code pattern with its own constants, and each
            // matching block again overwrites ts.
            if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9784)].Rows[ConfigValues.zx(9788)][StringTable.aan(284)].ToString().Replace(StringTable.aan(2181), "")) == ConfigValues.zx(9792))
            {
                DateTime today = System.DateTime.Now.Date;
                System.DateTime W;
                if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9796)].Rows[ConfigValues.zx(9800)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9804), ConfigValues.zx(9808))) == ConfigValues.zx(9812))
                {
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9816)].Rows[ConfigValues.zx(9820)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9824), ConfigValues.zx(9828))) + ConfigValues.zx(9832), ConfigValues.zx(9836), ConfigValues.zx(9840));
                }
                else if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9844)].Rows[ConfigValues.zx(9848)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9852), ConfigValues.zx(9856))) == ConfigValues.zx(9860))
                {
                    // Same three-literal aan(344) test as in the first group, choosing between two
                    // month/day pairs.
                    if (settingsData.Tables[ConfigValues.zx(9864)].Rows[ConfigValues.zx(9868)][StringTable.aan(344)].ToString() == StringTable.aan(1732) || settingsData.Tables[ConfigValues.zx(9872)].Rows[ConfigValues.zx(9876)][StringTable.aan(344)].ToString() == StringTable.aan(1619) || settingsData.Tables[ConfigValues.zx(9880)].Rows[ConfigValues.zx(9884)][StringTable.aan(344)].ToString() == StringTable.aan(1753))
                    {
                        W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9888)].Rows[ConfigValues.zx(9892)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9896), ConfigValues.zx(9900))), ConfigValues.zx(9904), ConfigValues.zx(9908));
                    }
                    else
                    {
                        W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9912)].Rows[ConfigValues.zx(9916)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9920), ConfigValues.zx(9924))), ConfigValues.zx(9928), ConfigValues.zx(9932));
                    }
                }
                else
                {
                    // Negated case-insensitive test: aan(390) must equal neither literal for this
                    // branch to run.
                    if (settingsData.Tables[ConfigValues.zx(9936)].Rows[ConfigValues.zx(9940)][StringTable.aan(390)].ToString().ToLower() != StringTable.aan(1785) && settingsData.Tables[ConfigValues.zx(9944)].Rows[ConfigValues.zx(9948)][StringTable.aan(390)].ToString().ToLower() != StringTable.aan(1788))
                    {
                        W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9952)].Rows[ConfigValues.zx(9956)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9960), ConfigValues.zx(9964))), ConfigValues.zx(9968), ConfigValues.zx(9972));
                    }
                    else
                    {
                        W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(9976)].Rows[ConfigValues.zx(9980)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(9984), ConfigValues.zx(9988))), ConfigValues.zx(9992), ConfigValues.zx(9996));
                    }
                }
                // Assigned only if this block's code matched. A later matching block replaces it.
                ts = today - W;
            }
            if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10000)].Rows[ConfigValues.zx(10004)][StringTable.aan(284)].ToString().Replace(StringTable.aan(2181), "")) == ConfigValues.zx(10008))
            {
                DateTime today = System.DateTime.Now.Date;
                System.DateTime W;
                if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10012)].Rows[ConfigValues.zx(10016)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10020), ConfigValues.zx(10024))) == ConfigValues.zx(10028))
                {
                    // Offset-year form, chosen first by the slice test before the aan(390) check
                    // is considered.
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10032)].Rows[ConfigValues.zx(10036)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10040), ConfigValues.zx(10044))) + ConfigValues.zx(10048), ConfigValues.zx(10052), ConfigValues.zx(10056));
                }
                else if (settingsData.Tables[ConfigValues.zx(10060)].Rows[ConfigValues.zx(10064)][StringTable.aan(390)].ToString().ToLower() != StringTable.aan(1785) && settingsData.Tables[ConfigValues.zx(10068)].Rows[ConfigValues.zx(10072)][StringTable.aan(390)].ToString().ToLower() != StringTable.aan(1788))
                {
                    // Plain parsed year when aan(390) matches neither literal, with its own
                    // month/day constants.
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10076)].Rows[ConfigValues.zx(10080)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10084), ConfigValues.zx(10088))), ConfigValues.zx(10092), ConfigValues.zx(10096));
                }
                else
                {
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10100)].Rows[ConfigValues.zx(10104)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10108), ConfigValues.zx(10112))), ConfigValues.zx(10116), ConfigValues.zx(10120));
                }
                ts = today - W;
            }
            if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10124)].Rows[ConfigValues.zx(10128)][StringTable.aan(284)].ToString().Replace(StringTable.aan(2181), "")) == ConfigValues.zx(10132))
            {
                DateTime today = System.DateTime.Now.Date;
                System.DateTime W;
                // The joined-slice year is used in both branches. Only the month and day constants
                // differ with the aan(390) test.
                if (settingsData.Tables[ConfigValues.zx(10136)].Rows[ConfigValues.zx(10140)][StringTable.aan(390)].ToString().ToLower() != StringTable.aan(1785) && settingsData.Tables[ConfigValues.zx(10144)].Rows[ConfigValues.zx(10148)][StringTable.aan(390)].ToString().ToLower() != StringTable.aan(1788))
                {
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10152)].Rows[ConfigValues.zx(10156)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10160), ConfigValues.zx(10164)) + settingsData.Tables[ConfigValues.zx(10168)].Rows[ConfigValues.zx(10172)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10176))), ConfigValues.zx(10180), ConfigValues.zx(10184));
                }
                else
                {
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10188)].Rows[ConfigValues.zx(10192)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10196), ConfigValues.zx(10200)) + settingsData.Tables[ConfigValues.zx(10204)].Rows[ConfigValues.zx(10208)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10212))), ConfigValues.zx(10216), ConfigValues.zx(10220));
                }
                ts = today - W;
            }
            if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10224)].Rows[ConfigValues.zx(10228)][StringTable.aan(284)].ToString().Replace(StringTable.aan(2181), "")) == ConfigValues.zx(10232))
            {
                DateTime today = System.DateTime.Now.Date;
                System.DateTime W;
                // The case-insensitive aan(390) match and the slice test must both hold. Otherwise
                // the next slice test is tried.
                if ((settingsData.Tables[ConfigValues.zx(10236)].Rows[ConfigValues.zx(10240)][StringTable.aan(390)].ToString().ToLower() == StringTable.aan(1785) || settingsData.Tables[ConfigValues.zx(10244)].Rows[ConfigValues.zx(10248)][StringTable.aan(390)].ToString().ToLower() == StringTable.aan(1788)) && Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10252)].Rows[ConfigValues.zx(10256)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10260), ConfigValues.zx(10264))) == ConfigValues.zx(10268))
                {
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10272)].Rows[ConfigValues.zx(10276)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10280), ConfigValues.zx(10284)) + settingsData.Tables[ConfigValues.zx(10288)].Rows[ConfigValues.zx(10292)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10296))), ConfigValues.zx(10300), ConfigValues.zx(10304));
                }
                else if (Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10308)].Rows[ConfigValues.zx(10312)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10316), ConfigValues.zx(10320))) == ConfigValues.zx(10324))
                {
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10328)].Rows[ConfigValues.zx(10332)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10336), ConfigValues.zx(10340)) + settingsData.Tables[ConfigValues.zx(10344)].Rows[ConfigValues.zx(10348)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10352))), ConfigValues.zx(10356), ConfigValues.zx(10360));
                }
                else
                {
                    // Fallback when neither earlier condition held.
                    W = new DateTime(Convert.ToInt16(settingsData.Tables[ConfigValues.zx(10364)].Rows[ConfigValues.zx(10368)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10372), ConfigValues.zx(10376)) + settingsData.Tables[ConfigValues.zx(10380)].Rows[ConfigValues.zx(10384)][StringTable.aan(228)].ToString().Substring(ConfigValues.zx(10388))), ConfigValues.zx(10392), ConfigValues.zx(10396));
                }
                ts = today - W;
            }
            // Still 0 days if none of the second group's four codes matched.
            return ts.TotalDays;
        }
        /// <summary>
        /// Joins three fixed slices of d when d is longer than a threshold; otherwise returns an
        /// empty string. A null d throws NullReferenceException at the Length check. A slice whose
        /// start plus length runs past the end of d throws ArgumentOutOfRangeException.
        /// </summary>
        private string ExtractKey(string d)
        {
            if (d.Length > ConfigValues.zx(10400))
            {
                // Slices are concatenated in the order written, whatever their positions in d.
                return d.Substring(ConfigValues.zx(10404), ConfigValues.zx(10408)) + d.Substring(ConfigValues.zx(10412), ConfigValues.zx(10416)) + d.Substring(ConfigValues.zx(10420), ConfigValues.zx(10424));
            }
            return "";
        }
        /// <summary>
        /// Uses the same kind of length guard as ExtractKey, but puts the aan(5247) string between
        /// the three slices. For example, slices A, B and C give A, separator, B, separator, C.
        /// Input at or below the threshold yields an empty string.
        /// </summary>
        private string FormatLabel(string d)
        {
            if (d.Length > ConfigValues.zx(10428))
            {
                // The array size comes from a constant. Any slot not assigned below stays null,
                // and string.Concat treats null elements as empty strings, so unused slots add
                // nothing to the result.
                string[] parts = new string[ConfigValues.zx(10432)];
                parts[ConfigValues.zx(10436)] = d.Substring(ConfigValues.zx(10440), ConfigValues.zx(10444));
                parts[ConfigValues.zx(10448)] = StringTable.aan(5247);
                parts[ConfigValues.zx(10452)] = d.Substring(ConfigValues.zx(10456), ConfigValues.zx(10460));
                parts[ConfigValues.zx(10464)] = StringTable.aan(5247);
                parts[ConfigValues.zx(10468)] = d.Substring(ConfigValues.zx(10472), ConfigValues.zx(10476));
                // Concatenates the slots in index order, so the layout depends on the slot
                // constants used above.
                return string.Concat(parts);
            }
            return "";
        }
        /// <summary>
        /// Returns a flag set by a ping of one host. When that flag is false, it is instead set by
        /// whether a background download leaves the target file on disk. Exceptions from the ping
        /// and from the download steps are caught and logged rather than thrown. Every stage writes
        /// its outcome through cls_static.WriteLog.
        /// </summary>
        private bool CheckInternetAndUpdate()
        {
            // Starting value of the flag. It stays in effect if the ping neither succeeds nor
            // throws.
            bool r = ConfigValues.zx(10480) != 0;
            string T = StringTable.aan(21735);
            cls_static.WriteLog(StringTable.aan(21760));
            // The Ping instance is not disposed here.
            Ping s = new Ping();
            try
            {
                // Synchronous ping with a timeout in milliseconds from the constant. It blocks the
                // calling thread until a reply or the timeout.
                PingReply d = s.Send(T, ConfigValues.zx(10484));
                // Only IPStatus.Success changes the flag. A timed-out or unreachable reply keeps
                // the starting value.
                if (d.Status == IPStatus.Success)
                {
                    r = ConfigValues.zx(10488) != 0;
                }
            }
            catch (Exception)
            {
                // Send throws, rather than returning a status, in cases such as a host name that
                // cannot be resolved. This catch gives those cases their own flag value.
                r = ConfigValues.zx(10492) != 0;
            }
            cls_static.WriteLog(StringTable.aan(21785) + r.ToString());
            // The download fallback runs only when the flag is false after the ping stage.
            if (r == false)
            {
                try
                {
                    // Sets the process-wide ServicePointManager protocol to TLS 1.2 only,
                    // replacing any other enabled protocols.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // Makes sure the folder under the startup path exists before downloading.
                    // CreateDirectory also creates missing parent folders.
                    if (!Directory.Exists(Application.StartupPath + StringTable.aan(21830)))
                    {
                        Directory.CreateDirectory(Application.StartupPath + StringTable.aan(21830));
                    }
                    // Any existing target file is deleted first, so that its presence afterwards
                    // reflects this attempt. A failed delete is ignored, and the old file would
                    // then still count as present.
                    if (File.Exists(Application.StartupPath + StringTable.aan(21841)))
                    {
                        try
                        {
                            File.Delete(Application.StartupPath + StringTable.aan(21841));
                        }
                        catch { }
                    }
                    try
                    {
                        string proxyHost = "";
                        int proxyPort = ConfigValues.zx(10500);
                        string proxyUser = "";
                        string proxyPassword = "";
                        // Fills host, port, user and password by reference from settings under the
                        // startup path. The defaults above stay if the call leaves them untouched.
                        cls_static.getproxySetting(Application.StartupPath, ref proxyHost, ref proxyPort, ref proxyUser, ref proxyPassword);
                        ProxyLAN proxy = new ProxyLAN();
                        // A proxy is applied only when a host was read and the port exceeds the
                        // constant; otherwise any earlier proxy setting is reset. The single &
                        // evaluates both comparisons, which has no side effect here.
                        if (proxyHost.Length > ConfigValues.zx(10504) & proxyPort > ConfigValues.zx(10508))
                        {
                            proxy.setProxy(proxyHost, proxyPort, proxyUser, proxyPassword);
                        }
                        else
                        {
                            proxy.ResetProxy();
                        }
                        cls_static.WriteLog(StringTable.aan(21878));
                        // Sets TLS 1.2 again right before the download request is created.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        ResourceLocation location = new ResourceLocation();
                        // Source URL of the download. No mirrors are passed, so only this location
                        // is tried.
                        location.URL = StringTable.aan(21917);
                        ResourceLocation[] mirrors = null;
                        // Add_BackGround returns a Downloader writing to the same target path that
                        // is checked before and after. The loops below poll its State and
                        // RemoteFileInfo.
                        Downloader downloader = DownloadManager.Instance.Add_BackGround(location, mirrors, Application.StartupPath + StringTable.aan(21841), ConfigValues.zx(10516), ConfigValues.zx(10520) != 0);
                        // Initial pause so the background download can start before polling
                        // begins.
                        Thread.Sleep(ConfigValues.zx(10524));
                        int tries = ConfigValues.zx(10528);
                        // First wait: sleeps each pass and stops when State equals either of two
                        // values, when RemoteFileInfo is set, or when the counter reaches its cap.
                        // The cap is tested with ==, so the step must land exactly on it.
                        do
                        {
                            Thread.Sleep(ConfigValues.zx(10532));
                            tries += ConfigValues.zx(10536);
                            if (tries == ConfigValues.zx(10540))
                            {
                                break;
                            }
                        } while (!((int)downloader.State == ConfigValues.zx(10544) | (int)downloader.State == ConfigValues.zx(10548)) && downloader.RemoteFileInfo == null);
                        // The counter restarts for the second wait.
                        tries = ConfigValues.zx(10552);
                        // Second wait has no sleep, so it spins until State equals one of the two
                        // values or the counter hits its cap. Leaving the loop does not by itself
                        // show that the download finished.
                        do
                        {
                            tries += ConfigValues.zx(10556);
                            if (tries == ConfigValues.zx(10560))
                            {
                                break;
                            }
                        } while (!((int)downloader.State == ConfigValues.zx(10564) | (int)downloader.State == ConfigValues.zx(10568)));
                        cls_static.WriteLog(StringTable.aan(22006));
                    }
                    catch (Exception ex)
                    {
                        // Download or proxy errors are logged here. Execution continues to the
                        // file check, which then decides the flag.
                        cls_static.WriteLog(StringTable.aan(22049) + ex.Message);
                    }
                    // Forces a full garbage collection before checking for the file.
                    System.GC.Collect();
                    // The flag now depends only on whether the target file exists at this moment,
                    // not on the downloader's final State.
                    if (File.Exists(Application.StartupPath + StringTable.aan(21841)))
                    {
                        r = ConfigValues.zx(10572) != 0;
                    }
                    else
                    {
                        r = ConfigValues.zx(10576) != 0;
                    }
                    cls_static.WriteLog(StringTable.aan(22092) + r.ToString());
                }
                catch (Exception ex)
                {
                    // Catches failures outside the inner try, such as creating the folder, and
                    // logs them. The flag is then set to this constant.
                    cls_static.WriteLog(StringTable.aan(22137) + ex.Message);
                    r = ConfigValues.zx(10580) != 0;
                }
            }
            // Logs the final flag value before returning it.
            cls_static.WriteLog(StringTable.aan(22190) + r.ToString());
            return r;
        }
        #endregion
    }
}
