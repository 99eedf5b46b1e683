/*
 * Reads shape, color and field data for the document's current RTF group and writes it into the
 * group array of tc.ClsRtf at rtf.GroupLevel. GetXmlStyleProps looks up each style attribute with
 * ExtractStyleAttrib and turns it into shape size, position, flag bits, colors and text angle, and
 * later attributes can overwrite earlier ones. The color helpers turn theme names into indexes,
 * and turn named, rgb(...) or hex strings into a Color with HexStrToDec. IgnoreXmlNode and
 * InitGroupFromDocDefault keep skip state and default formatting on the same rtf object.
 * ProcessXmlInnerFile parses an inner file by feeding each node to ProcessXmlTag and DoXmlText,
 * switching rtf.pRdr and rtf.InnerFile for the time it runs.
 */
using System;
using System.Resources;
using System.IO;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters;

namespace SELVELOR
{
	//==========================================================================================
	partial class CXml : COp
	{
		//======================================================================================
		internal bool GetXmlStyleProps (tc.ClsRtf rtf, string style)
		{
			string val;
			int parent;

			// Every write below goes to the entry at GroupLevel, and the parent entry is only read
			// for scaling. An attribute that is absent leaves its fields as they were.
			tc.StrRtfGroup[] pGrp= rtf.group;
			int GroupLevel= rtf.GroupLevel;

			if (ExtractStyleAttrib (style, "position", out val))
			{
				// Only "absolute" changes IsInline, and any other position value leaves it
				// unchanged.
				if (strcmpi (val, "absolute")==0)
				{
					pGrp[GroupLevel].XmlShape.IsInline= false;
				}
			}

			if (ExtractStyleAttrib(style, "width", out val))
			{
				bool cancel;
				// When bit 262144 of XmgFlags2 is set and the shape's parent is an outer group,
				// the value is taken in the parent's coordinate units and scaled by parent width
				// over CordWidth. With parent width 2000 and CordWidth 1000, a width of 500
				// becomes 1000.
				if ((pGrp[GroupLevel].XmgFlags2 & 262144)!=0 && pGrp[GroupLevel].XmlShape.parent<GroupLevel)
				{
					int width= ToInt (val);
					parent= pGrp[GroupLevel].XmlShape.parent;
					pGrp[GroupLevel].XmlShape.width= MulDiv (width, pGrp[parent].XmlShape.width, pGrp[parent].XmlShape.CordWidth);
				} 
				else
				{
					// Outside a parent coordinate space the value is converted by SizeToTwips, and
					// its cancel result is not checked.
					pGrp[GroupLevel].XmlShape.width = SizeToTwips(val, true, true, out cancel);
				}
			}
			if (ExtractStyleAttrib(style, "height", out val))
			{
				bool cancel;
				// Same scaling as width, but it uses the parent's height and CordHeight.
				if ((pGrp[GroupLevel].XmgFlags2 & 262144)!=0 && pGrp[GroupLevel].XmlShape.parent<GroupLevel)
				{
					int height= ToInt (val);
					parent= pGrp[GroupLevel].XmlShape.parent;
					pGrp[GroupLevel].XmlShape.height= MulDiv (height, pGrp[parent].XmlShape.height, pGrp[parent].XmlShape.CordHeight);
				} 
				else
				{
					pGrp[GroupLevel].XmlShape.height = SizeToTwips(val, false, true, out cancel);
				}
			}

			if (ExtractStyleAttrib(style, "left", out val))
			{
				bool cancel;
				// The parent's coordinate origin CordX is subtracted before scaling. With CordX
				// 100, CordWidth 1000 and parent width 2000, a left of 600 gives
				// (600-100)*2000/1000 = 1000.
				if ((pGrp[GroupLevel].XmgFlags2 & 262144)!=0 && pGrp[GroupLevel].XmlShape.parent<GroupLevel)
				{
					int x= ToInt (val);
					parent= pGrp[GroupLevel].XmlShape.parent;
					pGrp[GroupLevel].XmlShape.x= MulDiv (x - pGrp[parent].XmlShape.CordX, pGrp[parent].XmlShape.width, pGrp[parent].XmlShape.CordWidth);
				} 
				else
				{
					pGrp[GroupLevel].XmlShape.x = SizeToTwips(val, true, true, out cancel);
				}
			}

			if (ExtractStyleAttrib(style, "top", out val))
			{
				bool cancel;
				// The variable named x holds the top value here, which is offset by CordY and
				// scaled by parent height over CordHeight.
				if ((pGrp[GroupLevel].XmgFlags2 & 262144)!=0 && pGrp[GroupLevel].XmlShape.parent<GroupLevel)
				{
					int x= ToInt (val);
					parent= pGrp[GroupLevel].XmlShape.parent;
					pGrp[GroupLevel].XmlShape.y= MulDiv (x - pGrp[parent].XmlShape.CordY, pGrp[parent].XmlShape.height, pGrp[parent].XmlShape.CordHeight);
				} 
				else
				{
					pGrp[GroupLevel].XmlShape.y = SizeToTwips(val, true, true, out cancel);
				}
			}

			if (ExtractStyleAttrib(style, "margin-left", out val))
			{
				bool cancel;
				// margin-left is read after left, so when both are present margin-left sets the
				// final x.
				pGrp[GroupLevel].XmlShape.x = SizeToTwips(val, true, true, out cancel);
			}

			if (ExtractStyleAttrib(style, "margin-top", out val))
			{
				bool cancel;
				// margin-top likewise overrides any top value for y.
				pGrp[GroupLevel].XmlShape.y = SizeToTwips(val, true, true, out cancel);
			}

			if (ExtractStyleAttrib(style, "z-index", out val))
			{
				pGrp[GroupLevel].XmlShape.ZOrder = ToInt(val);
			}

			// Alignment
			if (ExtractStyleAttrib(style, "mso-position-horizontal", out val))
			{
				// The bits are only ORed in, so center and right are not cleared first, and values
				// other than center or right add nothing.
				if (strcmpi (val, "center")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 8;
				} 
				else if (strcmpi (val, "right")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 4;
				}
			}
			if (ExtractStyleAttrib(style, "mso-position-vertical", out val))
			{
				// The mask 268435552 is 268435456 + 64 + 32, the bits that vertical-relative sets
				// below. Vertical-relative is handled after this block, so its choice is set again
				// after this reset.
				tc.ResetUintFlag(ref pGrp[GroupLevel].XmlShape.flags, 268435552);
				if (strcmpi (val, "center")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 33554432;
				} 
				else if (strcmpi (val, "bottom")==0)
				{
					pGrp[GroupLevel].XmlShape.flags2|= 16;
				}
			}
			if (ExtractStyleAttrib(style, "mso-position-horizontal-relative", out val))
			{
				// 1610612737 is 1073741824 + 536870912 + 1, the three bits the branches below can
				// set, so only the latest relative choice stays set.
				tc.ResetUintFlag(ref pGrp[GroupLevel].XmlShape.flags, 1610612737);
				if (strcmpi (val, "text")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 1073741824;
				} 
				else if (strcmpi (val, "character")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 536870912;
				}
				else if (strcmpi (val, "char")==0)
				{
					// "char" is a second spelling that sets the same bit as "character".
					pGrp[GroupLevel].XmlShape.flags|= 536870912;
				}
				else if (strcmpi (val, "page")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 1;
				}
			}
			if (ExtractStyleAttrib(style, "mso-position-vertical-relative", out val))
			{
				// Clearing first keeps only one of margin, page or line set. For example, "page"
				// leaves bit 32 and clears 64 and 268435456.
				tc.ResetUintFlag(ref pGrp[GroupLevel].XmlShape.flags, 268435552);
				if (strcmpi (val, "margin")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 64;
				} 
				else if (strcmpi (val, "page")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 32;
				}
				else if (strcmpi (val, "line")==0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 268435456;
				}
			}
			// flip
			if (ExtractStyleAttrib (style, "flip", out val))
			{
				// Letters are searched anywhere in the value, so "xy" sets both flip bits.
				if (val.IndexOf ('x')>=0)
				{
					pGrp[GroupLevel].XmlShape.flags2|= 4;
				}
				if (val.IndexOf ('y')>=0)
				{
					pGrp[GroupLevel].XmlShape.flags2|= 8;
				}
			}
			if (ExtractStyleAttrib (style, "mso-wrap-distance-left", out val))
			{
				bool cancel;
				// Wrap distances pass false as the third SizeToTwips argument, as strokeweight
				// does, while the positions pass true.
				pGrp[GroupLevel].XmlShape.DistFromTextLeft= SizeToTwips (val, true, false, out cancel);
			}
			if (ExtractStyleAttrib (style, "mso-wrap-distance-right", out val))
			{
				bool cancel;
				pGrp[GroupLevel].XmlShape.DistFromTextRight= SizeToTwips (val, true, false, out cancel);
			}
			if (ExtractStyleAttrib (style, "strokeweight", out val))
			{
				bool cancel;
				pGrp[GroupLevel].XmlShape.LineWdth= SizeToTwips (val, true, false, out cancel);
				// A positive weight turns on bit 1024, and a zero or negative weight leaves the
				// bit as it was.
				if (pGrp[GroupLevel].XmlShape.LineWdth>0)
				{
					pGrp[GroupLevel].XmlShape.flags|= 1024;
				}
			}
			if (ExtractStyleAttrib (style, "fillcolor", out val))
			{
				if (strcmpi (val, "auto")==0)
				{
					// "auto" becomes white. Any fillcolor, auto or not, sets FillPattern to 1.
					pGrp[GroupLevel].XmlShape.BackColor= tc.CLR_WHITE;
				} 
				else
				{
					pGrp[GroupLevel].XmlShape.BackColor= ExtractHtmlColor (val);
				}
				pGrp[GroupLevel].XmlShape.FillPattern= 1;
			}
			if (ExtractStyleAttrib (style, "strokecolor", out val))
			{
				if (strcmpi (val, "auto")==0)
				{
					// An "auto" stroke color becomes black.
					pGrp[GroupLevel].XmlShape.LineColor= tc.CLR_BLACK;
				} 
				else
				{
					pGrp[GroupLevel].XmlShape.LineColor= ExtractHtmlColor (val);
				}
			}
			if (ExtractStyleAttrib (style, "stroked", out val))
			{
				// Only the first character is checked, so "f" or "false" clears bit 1024 and any
				// other value sets it. This runs after strokeweight, so it decides the final state
				// of that bit.
				if (val[0]=='f')
				{
					tc.ResetUintFlag(ref pGrp[GroupLevel].XmlShape.flags, 1024);
				} 
				else
				{
					pGrp[GroupLevel].XmlShape.flags|= 1024;
				}
			}
			if (ExtractStyleAttrib (style, "filled", out val))
			{
				// filled is read after fillcolor, so filled="f" turns the fill off even when a
				// fill color was given.
				pGrp[GroupLevel].XmlShape.FillPattern= (val[0]=='f' )  ?  0  :  1;
			}
			if (ExtractStyleAttrib (style, "layout-flow", out val))
			{
				if (strcmpi (val, "vertical")==0)
				{
					// Both vertical flows give 270. mso-rotate and mso-layout-flow-alt come later
					// and can replace this angle.
					pGrp[GroupLevel].TextAngle= 270;
				} 
				else if (strcmpi (val, "vertical-ideographic")==0)
				{
					pGrp[GroupLevel].TextAngle= 270;
				}
			}
			if (ExtractStyleAttrib (style, "mso-rotate", out val))
			{
				// Only the exact strings "90" and "-90" are recognized, and "-90" is stored as
				// 270.
				if (strcmpi (val, "90")==0)
				{
					pGrp[GroupLevel].TextAngle= 90;
				} 
				else if (strcmpi (val, "-90")==0)
				{
					pGrp[GroupLevel].TextAngle= 270;
				}
			}
			if (ExtractStyleAttrib (style, "mso-layout-flow-alt", out val))
			{
				// This is the last of the three angle attributes, so its value wins when several
				// are present.
				if (strcmpi (val, "bottom-to-top")==0)
				{
					pGrp[GroupLevel].TextAngle= 90;
				} 
				else if (strcmpi (val, "top-to-bottom")==0)
				{
					pGrp[GroupLevel].TextAngle= 270;
				}
			}
			if (ExtractStyleAttrib (style, "mso-fit-shape-to-text", out val))
			{
				// Only the first character is tested, so any value starting with 't' turns on bit
				// 1048576.
				if (val[0]=='t')
				{
					pGrp[GroupLevel].XmlShape.flags2|= 1048576;
				}
			}
			if (ExtractStyleAttrib (style, "arcsize", out val))
			{
				// arcsize becomes a fraction. "25%" gives 0.25, "16384f" gives 16384/65536 = 0.25,
				// and a bare number such as "0.25" is used as is. An empty value leaves AdjVal1
				// unchanged.
				int len= val.Length;
				float arcval= 0.0F;
				if (len>0)
				{
					if (val [len-1]=='%')
					{
						val= val.Substring (0, len-1);
						arcval= (float) UsaStrToDouble (val)/100.0F;
					}
					else if (val[len-1]=='f')
					{
						val= val.Substring (0, len-1);
						arcval= (float) UsaStrToDouble (val)/65536.0F;
					}
					else
					{
						arcval= (float) UsaStrToDouble (val);
					}
					// The radius base is half the shorter side, using the width and height already
					// set, which may come from this same call. With width 2000 and height 1000,
					// minV is 500 and 0.25 gives AdjVal1 125.
					int minV= pGrp[GroupLevel].XmlShape.width/2;
					if (pGrp[GroupLevel].XmlShape.height < pGrp[GroupLevel].XmlShape.width)
					{
						minV= pGrp[GroupLevel].XmlShape.height/2;
					}
					pGrp[GroupLevel].XmlShape.AdjVal1= (int) (minV * arcval);
				}
			}
			// The result is true in every case, so callers learn nothing about bad values from it.
			return true;
		}

		//======================================================================================
		internal int GetXmlThemeColorIdx (tc.ClsRtf rtf, string clr)
		{
			// Each theme color name gets a fixed index, and an unknown name returns -1. Names are
			// compared with strcmpi in the order listed.
			if (strcmpi (clr, "dk1")==0)
			{
				return 0;
			}
			else if (strcmpi (clr, "dk2")==0)
			{		
				return 2;
			}
			else if (strcmpi (clr, "lt1")==0)
			{		
				return 1;
			}
			else if (strcmpi (clr, "lt2")==0)
			{		
				return 3;
			}
			else if (strcmpi (clr, "accent1")==0)
			{		
				return 4;
			}
			else if (strcmpi (clr, "accent2")==0)
			{		
				return 5;
			}
			else if (strcmpi (clr, "accent3")==0)
			{		
				return 6;
			}
			else if (strcmpi (clr, "accent4")==0)
			{		
				return 7;
			}
			else if (strcmpi (clr, "accent5")==0)
			{		
				return 8;
			}
			else if (strcmpi (clr, "accent6")==0)
			{		
				return 9;
			}
			else if (strcmpi (clr, "text1")==0)
			{		
				return 15;
			}
			else if (strcmpi (clr, "text2")==0)
			{		
				return 16;
			}
			else if (strcmpi (clr, "hlink")==0)
			{		
				return 10;
			}
			else if (strcmpi (clr, "folHlink")==0)
			{		
				return 11;
			}
			else if (strcmpi (clr, "background1")==0)
			{		
				return 13;
			}
			else if (strcmpi (clr, "background2")==0)
			{		
				return 14;
			}
			else if (strcmpi (clr, "none")==0)
			{		
				return 12;
			}

			return -1;
		}

		//======================================================================================
		internal int HexStrToDec (string str, int len)
		{
			// Reads the first len characters from right to left, multiplying the place value by 16
			// at each step. For "1F" with len 2, F gives 15 and 1 gives 16, so the result is 31.
			// str must hold at least len characters.
			int num = 0;
			int m= 1;
			for (int i= len-1; i >= 0; i--)
			{
				char ch= Char.ToUpper (str[i]);
				if (ch>='0' && ch<='9')
				{
					num+= m*(ch-'0');
				}
				// A character that is not a hex digit adds nothing but still takes a place,
				// because m grows on every pass.
				if (ch>='A' && ch<='F')
				{
					num+= m*(ch-'A'+10);
				}
				m*= 16;
			}
			return num;
		}

		//======================================================================================
		private int HexToDec (string pn)
		{
			// Converts the whole string, taking upper- or lowercase digits, so "ff" gives 15 +
			// 15*16 = 255.
			int dec= 0;
			int v= 0;
			int mult= 1;
			int len= pn.Length;
			for (int i= len-1; i>= 0; i--)
			{
				char ch= pn[i];
				if (ch>='0' && ch<='9')
				{
					v= ch - '0';
				}
				else if (ch>='A' && ch<='F')
				{
					v= 10 + ch - 'A';
				}
				else if (ch>='a' && ch<='f')
				{
					v= 10 + ch - 'a';
				}
				dec+= mult*v;
				mult*= 16;
			}
			return dec;
		}

		//======================================================================================
		internal bool IgnoreXmlNode (tc.ClsRtf rtf, bool begin, string ele)
		{
			// An empty SkipNode means no skipping is active, so the node is processed normally.
			if (rtf.SkipNode.Length== 0)
			{
				return false;
			}
			// While skipping, every element is ignored, but only elements named like SkipNode move
			// the nesting count. Starting from a count of 1, a nested same-name open raises it to
			// 2, and two closes bring it to 0 and end skipping.
			if (strcmpi (rtf.SkipNode, ele)==0)
			{
				if (begin)
				{
					rtf.SkipNodeStack++;
				} 
				else
				{
					rtf.SkipNodeStack--;
					if (rtf.SkipNodeStack<=0)
					{
						// Clearing SkipNode ends skipping, so the next call returns false at the
						// first check.
						rtf.SkipNode= "";
					}
				}
			}
			return true;
		}

		//======================================================================================
		internal bool InitGroupFromDocDefault (tc.ClsRtf rtf)
		{
			tc.StrRtfGroup[] pGrp= rtf.group;
			int grp= rtf.GroupLevel;
			// A negative DocDefaultGroup means there are no document defaults, and the group is
			// left untouched.
			int d= rtf.DocDefaultGroup;
			int notstyle= FNOTENONE;
			if (d>= 0)
			{
				pGrp[grp].TypeFace= pGrp[d].TypeFace;
				pGrp[grp].PointSize2= pGrp[d].PointSize2;
				// The FNOTENONE bits are cleared before the default style bits are ORed in, so the
				// other style bits of the group are kept.
				tc.ResetUintFlag(ref pGrp[grp].style, notstyle);
				pGrp[grp].style|= pGrp[d].style;
				pGrp[grp].TextColor= pGrp[d].TextColor;
				pGrp[grp].TextBkColor= pGrp[d].TextBkColor;
			}
			return true;
		}

		//======================================================================================
		internal bool InitXmlRunProps (tc.ClsRtf rtf)
		{
			tc.StrRtfGroup[] pGrp= rtf.group;
			int grp= rtf.GroupLevel;

			// Sets the run direction flag off and CharFlow to 1 for the current group before run
			// properties are read.
			pGrp[grp].rtlch= false;
			pGrp[grp].CharFlow= 1;
			return true;
		}

		//======================================================================================
		internal bool InsertXmlFieldName (tc.ClsRtf rtf)
		{
			int style;
			tc.StrRtfGroup[] pGrp= rtf.group;
			int grp= rtf.GroupLevel;

			// The group style is saved so it can be restored after the opening brace goes out with
			// bit 512.
			style= pGrp[grp].style;
			pGrp[grp].style|= 512;

			// SendRtfText reads OutBuf together with OutBufLen, so the length is updated after
			// each assignment.
			rtf.OutBuf="{";
			rtf.OutBufLen= rtf.OutBuf.Length;
			if (!SendRtfText (rtf))
			{
				return false;
			}

			// The field code text is sent with the style as it was before this call.
			pGrp[grp].style= style;

			// If FieldCode is null, OutBuf is emptied so the "{" from the previous send is not
			// sent again.
			if (rtf.FieldCode!=null)
			{
				rtf.OutBuf= rtf.FieldCode;
			} 
			else
			{
				rtf.OutBuf= "";
			}
			rtf.OutBufLen= rtf.OutBuf.Length;
			if (!SendRtfText (rtf))
			{
				return false;
			}
			// FieldCode is cleared only after a successful send, so the same code is not sent a
			// second time.
			rtf.FieldCode= null;

			// The closing brace goes out with bit 512 set, as the opening one did, and the bit is
			// still set when the method returns.
			pGrp[grp].style|= 512;

			rtf.OutBuf="}";
			rtf.OutBufLen= rtf.OutBuf.Length;
			if (!SendRtfText (rtf))
			{
				return false;
			}

			// FieldId is set to 7 only when all three sends have succeeded. Any failure returns
			// false before this point.
			rtf.FieldId= 7;

			return true;
		}

		//======================================================================================
		internal Color OldExtractHtmlColor2 (string str, out bool pIsColor, bool ForceWhite)
		{
			int len;
			Color clr;
			int bias= 0;
			int[] c= new int[3];

			// An empty string returns white with pIsColor false.
			pIsColor= false;
			if (str=="")
			{
				return tc.CLR_WHITE;
			}
			string cmp= str;
			int pt= 0;
			// The color name ends at the first space, so "red solid" is compared as "red". A
			// leading space or no space at all leaves cmp as the whole string.
			while (pt< str.Length)
			{
				if (str[pt]== ' ')
				{
					break;
				}
				pt++;
			}
			if (pt>0 && pt<str.Length)
			{
				cmp= str.Substring (0, pt);
			}

			// Every named match below returns with pIsColor true. Names are compared by OurCmp
			// without regard to case.
			pIsColor= true;
			if (OurCmp (cmp, "aqua"))
			{
				return ToColor(0x00FFFF00);
			}
			if (OurCmp (cmp, "black"))
			{
				return tc.CLR_BLACK;
			}
			if (OurCmp (cmp, "blue"))
			{
				return ToColor(0x00FF0000);
			}
			if (OurCmp (cmp, "fuchsia"))
			{
				return ToColor(0x00FF00FF);
			}
			if (OurCmp (cmp, "gray"))
			{
				return ToColor(0x00808080);
			}
			if (OurCmp (cmp, "green"))
			{
				return ToColor(0x00008000);
			}
			if (OurCmp (cmp, "lime"))
			{
				return ToColor(0x0000FF00);
			}
			if (OurCmp (cmp, "maroon"))
			{
				return ToColor(0x00000080);
			}
			if (OurCmp (cmp, "navy"))
			{
				return ToColor(0x00800000);
			}
			if (OurCmp (cmp, "olive"))
			{
				return ToColor(0x00008080);
			}
			if (OurCmp (cmp, "purple"))
			{
				return ToColor(0x00800080);
			}
			if (OurCmp (cmp, "red"))
			{
				return ToColor(0x000000FF);
			}
			if (OurCmp (cmp, "silver"))
			{
				return ToColor(0x00C0C0C0);
			}
			if (OurCmp (cmp, "teal"))
			{
				return ToColor(0x00808000);
			}
			if (OurCmp (cmp, "white"))
			{
				// With ForceWhite set, white returns CLR_WHITE_FORCE instead of CLR_WHITE.
				if (!ForceWhite)
				{
					return tc.CLR_WHITE;
				} 
				return tc.CLR_WHITE_FORCE;
			}
			if (OurCmp (cmp, "yellow"))
			{
				return ToColor(UNIFORM);
			}

			if (OurCmp (cmp, "aliceblue"))
			{
				return ToColor(0x00FFF8F0);
			}
			if (OurCmp (cmp, "aquamarine"))
			{
				return ToColor(0x00D4FF7F);
			}
			if (OurCmp (cmp, "beige"))
			{
				return ToColor(0x00DCF5F5);
			}
			if (OurCmp (cmp, "blanchedalmond"))
			{
				return ToColor(0x00CDEBFF);
			}
			if (OurCmp (cmp, "brown"))
			{
				return ToColor(0x002A2AA5);
			}
			if (OurCmp (cmp, "cadetblue"))
			{
				return ToColor(0x00A09E5F);
			}
			if (OurCmp (cmp, "chocolate"))
			{
				return ToColor(0x001E69D2);
			}
			if (OurCmp (cmp, "cornflowerblue"))
			{
				return ToColor(0x00ED9564);
			}
			if (OurCmp (cmp, "crimson"))
			{
				return ToColor(0x003614DC);
			}
			if (OurCmp (cmp, "darkblue"))
			{
				return ToColor(0x008B0000);
			}
			if (OurCmp (cmp, "darkgoldenrod"))
			{
				return ToColor(0x000B86B8);
			}
			if (OurCmp (cmp, "darkgreen"))
			{
				return ToColor(0x00006400);
			}
			if (OurCmp (cmp, "darkmagenta"))
			{
				return ToColor(0x008B008B);
			}
			if (OurCmp (cmp, "darkorange"))
			{
				return ToColor(0x00008CFF);
			}
			if (OurCmp (cmp, "darkred"))
			{
				return ToColor(0x0000008B);
			}

			if (OurCmp (cmp, "darkseagreen"))
			{
				return ToColor(0x008FBC8F);
			}
			if (OurCmp (cmp, "darkslategrey"))
			{
				return ToColor(0x004F4F2F);
			}
			if (OurCmp (cmp, "darkviolet"))
			{
				return ToColor(0x00D30094);
			}
			if (OurCmp (cmp, "deepskyblue"))
			{
				return ToColor(0x00FFBF00);
			}
			if (OurCmp (cmp, "dodgerblue"))
			{
				return ToColor(0x00FF901E);
			}
			if (OurCmp (cmp, "floralwhite"))
			{
				return ToColor(0x00F0FAFF);
			}
			if (OurCmp (cmp, "gainsboro"))
			{
				return ToColor(0x00DCDCDC);
			}
			if (OurCmp (cmp, "antiquewhite"))
			{
				return ToColor(0x00D7EBFA);
			}
			if (OurCmp (cmp, "azure"))
			{
				return ToColor(0x00FFFFF0);
			}
			if (OurCmp (cmp, "bisque"))
			{
				return ToColor(0x00C4E4FF);
			}
			if (OurCmp (cmp, "blueviolet"))
			{
				return ToColor(0x00E22B8A);
			}
			if (OurCmp (cmp, "burlywood"))
			{
				return ToColor(0x0087B8DE);
			}
			if (OurCmp (cmp, "chartreuse"))
			{
				return ToColor(0x0000FF7F);
			}
			if (OurCmp (cmp, "coral"))
			{
				return ToColor(0x00507FFF);
			}
			if (OurCmp (cmp, "cornsilk"))
			{
				return ToColor(0x00DCF8FF);
			}
			if (OurCmp (cmp, "cyan"))
			{
				return ToColor(0x00FFFF00);
			}
			if (OurCmp (cmp, "darkcyan"))
			{
				return ToColor(0x008B8B00);
			}
			if (OurCmp (cmp, "darkgrey"))
			{
				return ToColor(0x00A9A9A9);
			}
			if (OurCmp (cmp, "darkkhaki"))
			{
				return ToColor(0x006BB7BD);
			}
			if (OurCmp (cmp, "darkolivegreen"))
			{
				return ToColor(0x002F6B55);
			}
			if (OurCmp (cmp, "darkorchid"))
			{
				return ToColor(0x00CC3299);
			}
			if (OurCmp (cmp, "darksalmon"))
			{
				return ToColor(0x007A96E9);
			}
			if (OurCmp (cmp, "darkslateblue"))
			{
				return ToColor(0x008B3D48);
			}
			if (OurCmp (cmp, "darkturquoise"))
			{
				return ToColor(0x00D1CE00);
			}

			if (OurCmp (cmp, "deeppink"))
			{
				return ToColor(0x009314FF);
			}
			if (OurCmp (cmp, "dimgrey"))
			{
				return ToColor(0x00696969);
			}
			if (OurCmp (cmp, "firebrick"))
			{
				return ToColor(0x002222B2);
			}
			if (OurCmp (cmp, "forestgreen"))
			{
				return ToColor(0x00228B22);
			}
			if (OurCmp (cmp, "ghostwhite"))
			{
				return ToColor(0x00FFF8F8);
			}
			if (OurCmp (cmp, "gold"))
			{
				return ToColor(0x0000D7FF);
			}
			if (OurCmp (cmp, "greenyellow"))
			{
				return ToColor(0x002FFFAD);
			}
			if (OurCmp (cmp, "hotpink"))
			{
				return ToColor(0x00B469FF);
			}
			if (OurCmp (cmp, "indigo"))
			{
				return ToColor(0x0082004B);
			}
			if (OurCmp (cmp, "khaki"))
			{
				return ToColor(0x008CE6F0);
			}
			if (OurCmp (cmp, "lavenderblush"))
			{
				return ToColor(0x00F5F0FF);
			}
			if (OurCmp (cmp, "lemonchiffon"))
			{
				return ToColor(0x00CDFAFF);
			}
			if (OurCmp (cmp, "lightcoral"))
			{
				return ToColor(0x008080F0);
			}
			if (OurCmp (cmp, "lightgoldenrodyellow"))
			{
				return ToColor(0x00D2FAFA);
			}
			if (OurCmp (cmp, "lightgrey"))
			{
				return ToColor(0x00D3D3D3);
			}
			if (OurCmp (cmp, "lightsalmon"))
			{
				return ToColor(0x007AA0FF);
			}
			if (OurCmp (cmp, "lightskyblue"))
			{
				return ToColor(0x00FACE87);
			}
			if (OurCmp (cmp, "lightsteelblue"))
			{
				return ToColor(0x00DEC4B0);
			}
			if (OurCmp (cmp, "limegreen"))
			{
				return ToColor(0x0032CD32);
			}
			if (OurCmp (cmp, "magenta"))
			{
				return ToColor(0x00FF00FF);
			}
			if (OurCmp (cmp, "mediumblue"))
			{
				return ToColor(0x00CD0000);
			}
			if (OurCmp (cmp, "mediumpurple"))
			{
				return ToColor(0x00DB7093);
			}
			if (OurCmp (cmp, "mediumslateblue"))
			{
				return ToColor(0x00EE687B);
			}
			if (OurCmp (cmp, "mediumturquoise"))
			{
				return ToColor(0x00CCD148);
			}
			if (OurCmp (cmp, "midnightblue"))
			{
				return ToColor(0x00701919);
			}
			if (OurCmp (cmp, "mistyrose"))
			{
				return ToColor(0x00E1E4FF);
			}
			if (OurCmp (cmp, "navajowhite"))
			{
				return ToColor(0x00ADDEFF);
			}
			if (OurCmp (cmp, "olivedrab"))
			{
				return ToColor(0x00238E6B);
			}
			if (OurCmp (cmp, "orangered"))
			{
				return ToColor(0x000045FF);
			}

			if (OurCmp (cmp, "goldenrod"))
			{
				return ToColor(0x0020A5DA);
			}
			if (OurCmp (cmp, "honeydew"))
			{
				return ToColor(0x00F0FFF0);
			}
			if (OurCmp (cmp, "indianred"))
			{
				return ToColor(0x005C5CCD);
			}
			if (OurCmp (cmp, "ivory"))
			{
				return ToColor(0x00F0FFFF);
			}
			if (OurCmp (cmp, "lavender"))
			{
				return ToColor(0x00FAE6E6);
			}
			if (OurCmp (cmp, "lawngreen"))
			{
				return ToColor(0x0000FC7C);
			}
			if (OurCmp (cmp, "lightblue"))
			{
				return ToColor(0x00E6D8AD);
			}
			if (OurCmp (cmp, "lightcyan"))
			{
				return ToColor(0x00FFFFE0);
			}
			if (OurCmp (cmp, "lightgreen"))
			{
				return ToColor(0x0090EE90);
			}
			if (OurCmp (cmp, "lightpink"))
			{
				return ToColor(0x00C1B6FF);
			}
			if (OurCmp (cmp, "lightseagreen"))
			{
				return ToColor(0x00AAB220);
			}
			if (OurCmp (cmp, "lightslategrey"))
			{
				return ToColor(0x00998877);
			}
			if (OurCmp (cmp, "lightyellow"))
			{
				return ToColor(0x00E0FFFF);
			}
			if (OurCmp (cmp, "linen"))
			{
				return ToColor(0x00E6F0FA);
			}
			if (OurCmp (cmp, "mediumaquamarine"))
			{
				return ToColor(0x00AACD66);
			}
			if (OurCmp (cmp, "mediumorchid"))
			{
				return ToColor(0x00D355BA);
			}
			if (OurCmp (cmp, "mediumseagreen"))
			{
				return ToColor(0x0071B33C);
			}
			if (OurCmp (cmp, "mediumspringgreen"))
			{
				return ToColor(0x009AFA00);
			}
			if (OurCmp (cmp, "mediumvioletred"))
			{
				return ToColor(0x008515C7);
			}
			if (OurCmp (cmp, "mintcream"))
			{
				return ToColor(0x00FAFFF5);
			}
			if (OurCmp (cmp, "moccasin"))
			{
				return ToColor(0x00B5E4FF);
			}
			if (OurCmp (cmp, "oldlace"))
			{
				return ToColor(0x00E6F5FD);
			}
			if (OurCmp (cmp, "orange"))
			{
				return ToColor(0x0000A5FF);
			}
			if (OurCmp (cmp, "orchid"))
			{
				return ToColor(0x00D670DA);
			}
			if (OurCmp (cmp, "palegoldenrod"))
			{
				return ToColor(0x00AAE8EE);
			}
			if (OurCmp (cmp, "paleturquoise"))
			{
				return ToColor(0x00EEEEAF);
			}
			if (OurCmp (cmp, "papayawhip"))
			{
				return ToColor(0x00D5EFFF);
			}
			if (OurCmp (cmp, "peru"))
			{
				return ToColor(0x003F85CD);
			}
			if (OurCmp (cmp, "plum"))
			{
				return ToColor(0x00DDA0DD);
			}
			if (OurCmp (cmp, "rosybrown"))
			{
				return ToColor(0x008F8FBC);
			}
			if (OurCmp (cmp, "saddlebrown"))
			{
				return ToColor(0x0013458B);
			}
			if (OurCmp (cmp, "sandybrown"))
			{
				return ToColor(0x0060A4F4);
			}
			if (OurCmp (cmp, "seashell"))
			{
				return ToColor(0x00EEF5FF);
			}
			if (OurCmp (cmp, "skyblue"))
			{
				return ToColor(0x00EBCE87);
			}
			if (OurCmp (cmp, "slategrey"))
			{
				return ToColor(0x00908070);
			}
			if (OurCmp (cmp, "springgreen"))
			{
				return ToColor(0x007FFF00);
			}
			if (OurCmp (cmp, "tan"))
			{
				return ToColor(0x008CB4D2);
			}
			if (OurCmp (cmp, "tomato"))
			{
				return ToColor(0x004763FF);
			}
			if (OurCmp (cmp, "violet"))
			{
				return ToColor(0x00EE82EE);
			}
			if (OurCmp (cmp, "whitesmoke"))
			{
				return ToColor(0x00F5F5F5);
			}

			if (OurCmp (cmp, "palegreen"))
			{
				return ToColor(0x0098FB98);
			}
			if (OurCmp (cmp, "palevioletred"))
			{
				return ToColor(0x009370DB);
			}
			if (OurCmp (cmp, "peachpuff"))
			{
				return ToColor(0x00B9ADFF);
			}
			if (OurCmp (cmp, "pink"))
			{
				return ToColor(0x00CBC0FF);
			}
			if (OurCmp (cmp, "powderblue"))
			{
				return ToColor(0x00E6E0B0);
			}
			if (OurCmp (cmp, "royalblue"))
			{
				return ToColor(0x00E16941);
			}
			if (OurCmp (cmp, "salmon"))
			{
				return ToColor(0x007280FA);
			}
			if (OurCmp (cmp, "seagreen"))
			{
				return ToColor(0x00578B2E);
			}
			if (OurCmp (cmp, "sienna"))
			{
				return ToColor(0x002D52A0);
			}
			if (OurCmp (cmp, "slateblue"))
			{
				return ToColor(0x00CD5A6A);
			}
			if (OurCmp (cmp, "snow"))
			{
				return ToColor(0x00FAFAFF);
			}
			if (OurCmp (cmp, "steelblue"))
			{
				return ToColor(0x00B48246);
			}
			if (OurCmp (cmp, "thistle"))
			{
				return ToColor(0x00D8BFD8);
			}
			if (OurCmp (cmp, "turquoise"))
			{
				return ToColor(0x00D0E040);
			}
			if (OurCmp (cmp, "wheat"))
			{
				return ToColor(0x00B3DEF5);
			}
			if (OurCmp (cmp, "yellowgreen"))
			{
				return ToColor(0x0032CD9A);
			}
			if (OurCmp (cmp, "transparent"))
			{
				// "transparent" is treated as white and counts as a color.
				return tc.CLR_WHITE;
			}

			// From here on, pIsColor is true only for rgb(...) or a '#' prefix.
			pIsColor= false;
			// The rgb( prefix is tested on the full string and is case-sensitive, unlike the names
			// above.
			if (str.Length > 3 && str[0]=='r' && str[1]=='g' && str[2]=='b' && str[3]=='(')
			{
				// Each component defaults to 255, then ToInt overwrites it with whatever it parses
				// from the text between separators.
				c[2]= c[1]= c[0]= 255;
				pt= 4;
				len= str.Length;
				// At most 50 characters are scanned for the three numbers.
				if (len>50)
				{
					len= 50;
				}
				string sb= "";
				int i;
				for (int j= 0; j<3; j++)
				{
					// Characters are collected up to the next comma or closing parenthesis, and pt
					// then moves past that separator. For "rgb(10,20,30)" this yields 10, 20 and
					// 30.
					for (i= pt; i<len; i++)
					{
						if (str[i]==',' || str[i]==')')
						{
							break;
						}
						sb+= str[i];
					}
					c[j]= ToInt (sb);
					sb= "";
					pt= i+1;
				}
				pIsColor= true;
				clr = Color.FromArgb(c[0], c[1], c[2]);
				// A parsed white turns into CLR_WHITE_FORCE when ForceWhite is set, as with the
				// named white.
				if (ForceWhite && IsSameColor (clr, tc.CLR_WHITE))
				{
					clr= tc.CLR_WHITE_FORCE;
				}
				return clr;
			}
			else if (str[0]=='#')
			{
				// A leading '#' is skipped through bias and marks the value as a color. Bare hex
				// digits are still parsed, but pIsColor stays false.
				pIsColor= true;
				bias= 1;
			}	
			// Pairs are read only while enough characters remain. "#1A2B3C" gives 26, 43 and 60,
			// and "#1A2B" gives 26, 43 and 0 because the missing component keeps its initial 0.
			pt= str.Substring (bias).Length;
			if (pt>= 2)
			{
				c[0]= HexStrToDec (str.Substring (bias), 2);
			}
			if (pt>= 4)
			{
				c[1]= HexStrToDec (str.Substring (bias+2), 2);
			}
			if (pt>= 6)
			{
				c[2]= HexStrToDec (str.Substring (bias+4), 2);
			}
			clr= Color.FromArgb(c[0], c[1], c[2]);
			if (ForceWhite && IsSameColor (clr, tc.CLR_WHITE))
			{
				clr= tc.CLR_WHITE_FORCE;
			}
			return clr;
		}

		//======================================================================================
		// Case-insensitive string compare
		internal bool OurCmp (string x, string y)
		{
			// string.Compare with ignoreCase true uses the current culture, and only a zero result
			// counts as equal.
			return 0 == string.Compare(x, y, true);
		}

		//======================================================================================
		private bool ProcessXmlInnerFile (tc.ClsRtf rtf, int input, string InFile, byte[] InBuf, string InnerFile, bool NewParser)
		{
			int InBufLen= 0;
			string innerSave;
			bool CancelJob;

			// rtf.InnerFile is switched to the inner file name while it is parsed and then
			// restored to the saved value.
			innerSave= rtf.InnerFile;
			rtf.InnerFile= InnerFile;
			if (InBuf!=null)
			{
				InBufLen= InBuf.Length;
			}
			// When GetXmlFileData returns null, nothing is parsed and CancelJob is not examined.
			byte[] pBufFile= GetXmlFileData (input, InFile, InBuf, InBufLen, InnerFile, out CancelJob);
			if (pBufFile != null)
			{
				MemoryStream mem= new MemoryStream(pBufFile);
				System.Xml.XmlTextReader reader, oldPrd;

				// The reader in rtf.pRdr is swapped so the tag handlers read from this inner file,
				// and the outer reader is put back once the loop ends.
				oldPrd= rtf.pRdr;
				rtf.pRdr= reader= new System.Xml.XmlTextReader(mem);
				// With XmlResolver set to null, the reader does not fetch external resources
				// referenced by the file.
				reader.XmlResolver= null;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case System.Xml.XmlNodeType.Element:
							ProcessXmlTag (rtf, true, reader.Name, reader.Name.Length);
							// An empty element produces no EndElement node, so the closing call is
							// made here to keep begin and end calls paired.
							if (reader.IsEmptyElement)
							{
								ProcessXmlTag (rtf, false, reader.Name, reader.Name.Length);
							}
							break;

						// Significant whitespace, text and CDATA all go to DoXmlText. Plain
						// whitespace nodes match no case and are dropped.
						case System.Xml.XmlNodeType.SignificantWhitespace:
						case System.Xml.XmlNodeType.Text:
						case System.Xml.XmlNodeType.CDATA:
							DoXmlText (rtf, reader.Value);
							break;

						case System.Xml.XmlNodeType.EndElement:
							ProcessXmlTag (rtf, false, reader.Name, reader.Name.Length);
							break;

						// Read does not stop on attribute nodes, so this case does nothing.
						case System.Xml.XmlNodeType.Attribute:
							break;
					}
				}
				rtf.pRdr= oldPrd;
				reader.Close ();

				rtf.InnerFile= innerSave;
			}
			// The result is true whether or not any data was read.
			return true;
		}
	}
}
